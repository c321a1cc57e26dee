// Stand-in for Unity's Input System: the mouse and keyboard that src/ reads, set by the start's
// typed commands.
namespace UnityEngine.InputSystem
{
    public class ButtonControl
    {
        int _pressFrame = -1;
        public bool isPressed { get; private set; }
        // True for the one frame after the press.
        public bool wasPressedThisFrame => _pressFrame == Time.frameCount;

        public void Hold()
        {
            if (!isPressed) _pressFrame = Time.frameCount + 1;
            isPressed = true;
        }

        public void Release() => isPressed = false;
    }

    public class Vector2Control
    {
        public Vector2 value;
        public Vector2 ReadValue() => value;
    }

    public class Mouse
    {
        public static Mouse current { get; internal set; } = new();
        // The pointer starts in the middle of the screen.
        public readonly Vector2Control position = new() { value = new Vector2(Screen.width / 2f, Screen.height / 2f) };
        public readonly Vector2Control scroll = new();
        public readonly ButtonControl leftButton = new();
    }

    public class Keyboard
    {
        public static Keyboard current { get; internal set; } = new();
        public readonly ButtonControl leftCtrlKey = new(), qKey = new(), eKey = new(), sKey = new();
    }
}
