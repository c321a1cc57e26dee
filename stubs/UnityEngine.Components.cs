// Stand-in for Unity's built-in components (camera, plain 2D physics, audio, rendering, UI, video,
// playables, scenes) and for Cinemachine's camera. No renderer, physics world or audio device: each
// keeps the state that the scripts set, and a clip that starts prints a line.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;
using UnityEngine.Playables;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        /// <summary>
        /// Returns the first enabled camera found, whatever its tag, unlike Unity, which returns
        /// the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsByType<Camera>(FindObjectsSortMode.None).FirstOrDefault(c => c.enabled);

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var unit = orthographicSize * 2 / Screen.height;
            var at = transform.position;
            return new Vector3(at.x + (position.x - Screen.width / 2f) * unit, at.y + (position.y - Screen.height / 2f) * unit, at.z + position.z);
        }
    }

    public enum ForceMode2D { Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float angularVelocity, gravityScale = 1;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public float rotation { get => transform._angle; set => transform._angle = value; }
        public void MoveRotation(float angle) => rotation = angle;
        // Mass 1: an impulse changes the velocity by the force.
        public void AddForce(Vector2 force, ForceMode2D mode) => linearVelocity += force;
        public void AddTorque(float torque, ForceMode2D mode) => angularVelocity += torque;

        // The physics step moves the body by its velocities; there is no gravity or collision.
        internal void Step()
        {
            position += linearVelocity * Time.fixedDeltaTime;
            rotation += angularVelocity * Time.fixedDeltaTime;
        }
    }

    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }

    public struct ContactPoint2D { public Vector2 point; }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
    }

    /// <summary>
    /// Contacts and trigger entries, delivered from the start as the physics world would.
    /// </summary>
    public static class Physics2D
    {
        public static Collider2D ColliderOf(GameObject go) =>
            go.transform.GetComponentsInChildren<Collider2D>().FirstOrDefault(c => c.enabled);

        // The collider's object and its body's object hear of it; the other side is named by its body.
        static GameObject Body(Collider2D c) => c.gameObject.Nearest<Rigidbody2D>() ?? c.gameObject;

        static void Deliver(Collider2D to, string message, object argument)
        {
            var body = Body(to);
            to.gameObject.Message(message, argument);
            if (body != to.gameObject) body.Message(message, argument);
        }

        public static bool Contact(GameObject a, GameObject b, bool touching)
        {
            Collider2D ca = ColliderOf(a), cb = ColliderOf(b);
            if (ca == null || cb == null) return false;
            // The contact point is the midpoint of the two objects' positions, not where the
            // shapes meet as in Unity.
            var point = new[] { new ContactPoint2D { point = (ca.transform.position + cb.transform.position) * 0.5f } };
            var message = touching ? "OnCollisionEnter2D" : "OnCollisionExit2D";
            Deliver(ca, message, new Collision2D { gameObject = Body(cb), contacts = point });
            Deliver(cb, message, new Collision2D { gameObject = Body(ca), contacts = point });
            return true;
        }

        public static bool Trigger(GameObject entering, GameObject trigger)
        {
            Collider2D ca = ColliderOf(entering), cb = ColliderOf(trigger);
            if (ca == null || cb == null) return false;
            Deliver(cb, "OnTriggerEnter2D", ca);
            Deliver(ca, "OnTriggerEnter2D", cb);
            return true;
        }
    }

    public class SpriteRenderer : Component { public Color color = Color.white; }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true, blocksRaycasts = true;
    }

    public enum RenderMode { ScreenSpaceOverlay }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
    }

    public class RectTransform : Component { public Vector2 anchorMin, anchorMax, offsetMin, offsetMax; }

    public class AudioClip : Object { }
    public class AnimationClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public AudioMixerGroup outputAudioMixerGroup;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Heard(clip, "on " + gameObject.name);
        }

        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) => Heard(clip, "on " + gameObject.name);
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Heard(clip, "at " + position);
        static void Heard(AudioClip clip, string where) => Console.WriteLine($"Sound: {clip?.name ?? "none"} {where}");
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        internal PlayableGraph.Data _graph;
        // The clip that a valid, played graph drives.
        internal AnimationClip Clip => _graph is { _valid: true } ? _graph._clip : null;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine.Rendering { }

namespace UnityEngine.UI
{
    public class Image : Behaviour { public Color color = Color.white; }
    public class GraphicRaycaster : Behaviour { }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object { public double length; }

    // Plays its clip from Start and raises loopPointReached once the clip's length has passed.
    public class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;
        public VideoClip clip;
        double _end = double.MaxValue;

        void Start() => _end = Time.time + clip.length;

        void Update()
        {
            if (Time.time < _end) return;
            _end = double.MaxValue;
            loopPointReached?.Invoke(this);
        }
    }
}

namespace UnityEngine.Playables
{
    public enum DirectorUpdateMode { GameTime }

    public struct PlayableGraph
    {
        internal class Data
        {
            internal bool _valid = true;
            internal Animator _animator;
            internal AnimationClip _clip;
        }

        internal Data _data;
        public static PlayableGraph Create(string name) => new() { _data = new Data() };
        public bool IsValid() => _data is { _valid: true };
        public void Destroy() => _data._valid = false;
        public void SetTimeUpdateMode(DirectorUpdateMode value) { }
        public void Play() => _data._animator._graph = _data;
    }
}

namespace UnityEngine.Animations
{
    public struct AnimationClipPlayable
    {
        internal AnimationClip _clip;
        public static AnimationClipPlayable Create(PlayableGraph graph, AnimationClip clip) => new() { _clip = clip };
    }

    public struct AnimationPlayableOutput
    {
        PlayableGraph _graph;

        public static AnimationPlayableOutput Create(PlayableGraph graph, string name, Animator target)
        {
            graph._data._animator = target;
            return new() { _graph = graph };
        }

        public void SetSourcePlayable(AnimationClipPlayable source) => _graph._data._clip = source._clip;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public int buildIndex; }

    public static class SceneManager
    {
        internal static readonly Dictionary<int, Action> _scenes = new();
        internal static int _active;
        // The start registers how each scene is built, as the editor's build settings would list it.
        public static void Register(int buildIndex, Action build) => _scenes[buildIndex] = build;
        public static Scene GetActiveScene() => new() { buildIndex = _active };
        // Takes effect at the end of the frame.
        public static void LoadScene(int sceneBuildIndex) => Engine._pendingScene = sceneBuildIndex;
    }
}

namespace Unity.Cinemachine
{
    public class CinemachineCamera : UnityEngine.MonoBehaviour { }
}
