// Stand-in for UnityEngine.Events and UnityEngine.EventSystems: events with runtime listeners, the
// pointer handler interfaces, and the pointer events that the start aims at an object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<Action> _calls = new();
        public void AddListener(Action call) => _calls.Add(call);
        public void RemoveListener(Action call) => _calls.RemoveAll(c => c == call);
        public void Invoke() => _calls.ToList().ForEach(c => c());
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<Action<T0>> _calls = new();
        public void AddListener(Action<T0> call) => _calls.Add(call);
        public void RemoveListener(Action<T0> call) => _calls.RemoveAll(c => c == call);
        public void Invoke(T0 arg0) => _calls.ToList().ForEach(c => c(arg0));
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public enum InputButton { Left, Right, Middle }
        public InputButton button;
        public Vector2 position;
    }

    /// <summary>
    /// Pointer events aimed at an object, as a 2D raycaster and the event system pass them on.
    /// </summary>
    public static class EventSystem
    {
        static readonly Dictionary<PointerEventData.InputButton, GameObject> _pressed = new();

        // Reaches an object only when it or a child has an enabled collider.
        public static bool CanHit(GameObject go) => Physics2D.ColliderOf(go) != null;

        // The handlers on the object, else on its nearest parent that has one.
        static void Execute<T>(GameObject target, Action<T> call)
        {
            var handler = target?.Nearest<T>();
            if (handler == null) return;
            foreach (var h in handler._components.OfType<Behaviour>().Where(b => b.Live).OfType<T>().ToList()) call(h);
        }

        public static bool Pointer(string kind, GameObject target, PointerEventData.InputButton button)
        {
            if (!CanHit(target)) return false;
            var data = new PointerEventData { button = button, position = Mouse.current.position.ReadValue() };
            switch (kind)
            {
                case "enter": Execute<IPointerEnterHandler>(target, h => h.OnPointerEnter(data)); break;
                case "exit": Execute<IPointerExitHandler>(target, h => h.OnPointerExit(data)); break;
                case "down":
                    _pressed[button] = target.Nearest<IPointerDownHandler>() ?? target.Nearest<IPointerClickHandler>();
                    Execute<IPointerDownHandler>(target, h => h.OnPointerDown(data));
                    break;
                case "up":
                    // Up goes to what got the down; it clicks when released over that same object.
                    var pressed = _pressed.GetValueOrDefault(button);
                    _pressed.Remove(button);
                    Execute<IPointerUpHandler>(pressed ?? target, h => h.OnPointerUp(data));
                    if (pressed != null && pressed == target.Nearest<IPointerClickHandler>())
                        Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(data));
                    break;
            }
            return true;
        }
    }
}
