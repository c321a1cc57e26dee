// Stand-in for the Unity engine's core: objects, components, prefabs, the player loop and scenes.
// Not Unity: a plain host with only the members that src/ and the start call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class SerializeFieldAttribute : Attribute { }
    public class HideInInspectorAttribute : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public enum FindObjectsSortMode { None }

    public class Object
    {
        static int _lastId;
        readonly int _id = ++_lastId;
        internal bool _destroyed;
        public string name { get; set; }
        public int GetInstanceID() => _id;
        public override string ToString() => name;

        // A destroyed object compares equal to null, as in Unity.
        static bool Dead(Object o) => (object)o == null || o._destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => _id;

        /// <summary>
        /// Unlike Unity, the rotation argument is ignored here, and original must be a GameObject
        /// or a Component or the cast throws.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            Engine._building++;
            var clone = Engine.Clone(source, map);
            foreach (var (from, to) in map)
                foreach (var field in Engine.Serialized(from.GetType()))
                    field.SetValue(to, Engine.Remap(field.GetValue(from), map));
            Engine._building--;
            clone.name = source.name + "(Clone)";
            clone.transform.position = position;
            Engine.Wake(clone);
            return (T)map[original];
        }

        /// <summary>
        /// Only a GameObject is destroyed here, and at once; passing a component does nothing,
        /// while Unity removes that component and defers destruction to the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => (obj as GameObject)?.Kill();
        /// <summary>
        /// Casts to GameObject, so a component throws InvalidCastException here, whereas Unity
        /// keeps the component's GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target)._keep = true;

        /// <summary>
        /// The sort mode is ignored and only components are searched, so asking for GameObject
        /// returns nothing here, while Unity returns the active GameObjects.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object =>
            Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g._components).OfType<T>().ToArray();
        public static T FindFirstObjectByType<T>() where T : Object => FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new();
        internal bool _active = true, _keep;
        public Transform transform { get; }
        public int layer { get; set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Objects.Add(this);
        }

        public bool activeInHierarchy => _active && !_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public T AddComponent<T>() where T : Component, new() => (T)Engine.Attach(this, new T());
        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();
        internal IEnumerable<GameObject> Hierarchy() => transform._children.SelectMany(c => c.gameObject.Hierarchy()).Prepend(this);
        internal GameObject Nearest<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent<T>() != null) return t.gameObject;
            return null;
        }

        internal List<Behaviour> Live() => Hierarchy().SelectMany(g => g._components).OfType<Behaviour>().Where(b => b._awake && b.Live).ToList();

        public void SetActive(bool value)
        {
            var live = Live();
            _active = value;
            // This stub never sends OnEnable, here or when a behaviour is re-enabled, whereas
            // Unity sends it after Awake and on every activation.
            if (value) Engine.Wake(this);
            foreach (var b in live.Where(b => !b.Live)) b.Send("OnDisable");
        }

        internal void Kill()
        {
            if (_destroyed) return;
            foreach (var b in Live()) b.Send("OnDisable");
            foreach (var g in Hierarchy().ToList())
            {
                foreach (var b in g._components.OfType<Behaviour>().Where(b => b._awake)) b.Send("OnDestroy");
                g._components.ForEach(c => c._destroyed = true);
                g._destroyed = true;
                Engine.Objects.Remove(g);
            }
            transform.parent?._children.Remove(transform);
        }

        // Delivers an engine message (collisions, triggers) to the behaviours of an active object.
        internal void Message(string message, object argument)
        {
            if (activeInHierarchy)
                foreach (var b in _components.OfType<MonoBehaviour>().ToList()) b.Send(message, argument);
        }
    }

    public class Component : Object
    {
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new();
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.Hierarchy().Where(g => g.activeInHierarchy).SelectMany(g => g._components).OfType<T>().ToArray();

        // Messages are methods found by name, private ones too; an exception is logged, as Unity does.
        internal void Send(string message, params object[] arguments)
        {
            var key = (GetType(), message);
            if (!_methods.TryGetValue(key, out var method))
                _methods[key] = method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try { method?.Invoke(this, method.GetParameters().Length == 0 ? null : arguments); }
            catch (TargetInvocationException e) { Console.WriteLine($"Exception in {GetType().Name}.{message}: {e.InnerException}"); }
        }
    }

    public class Transform : Component
    {
        internal Vector3 _local;
        internal float _angle;
        internal readonly List<Transform> _children = new();
        public Transform parent { get; private set; }

        // A child's position follows its parent.
        public Vector3 position
        {
            // Only position is inherited: parent rotation and scale are ignored, unlike Unity's
            // Transform.
            get => parent == null ? _local : parent.position + _local;
            set => _local = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var world = position;
            parent?._children.Remove(this);
            parent = newParent;
            newParent?._children.Add(this);
            if (worldPositionStays) position = world;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool _enabled = true;
        internal bool _awake, _started;
        internal bool Live => _enabled && !_destroyed && gameObject.activeInHierarchy;

        public bool enabled
        {
            get => _enabled;
            set
            {
                var wasLive = _awake && Live;
                _enabled = value;
                if (wasLive && !value) Send("OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
    }

    public class Coroutine
    {
        internal IEnumerator _routine;
        internal MonoBehaviour _owner;
        internal object _wait;
        internal bool _done;
    }

    public class WaitForSeconds
    {
        internal readonly float _until;
        public WaitForSeconds(float seconds) => _until = Time.time + seconds;
    }

    /// <summary>
    /// Counts simulated Time.time exactly like WaitForSeconds, while Unity's version waits on
    /// unscaled real time.
    /// </summary>
    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float time) : base(time) { }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Fixed at 0.02 s, which is Unity's default; Unity lets it be set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }
        public static bool QuitRequested { get; internal set; }
        /// <summary>
        /// Only raises a flag for the host to read; Unity's Quit closes the player.
        /// </summary>
        public static void Quit() => QuitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1920 by 1080 screen, whereas Unity reports the real window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    /// <summary>
    /// The host's side: runs frames, builds scenes, keeps prefabs out of the scene.
    /// </summary>
    public static class Engine
    {
        public static readonly List<GameObject> Objects = new();
        static readonly List<Coroutine> _coroutines = new();
        internal static int _building, _pendingScene = -1;
        static double _time;
        static int _fixedSteps;

        public static void Frame()
        {
            Time.deltaTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
            _time += Time.deltaTime;
            Time.time = (float)_time;
            Time.frameCount++;
            foreach (var b in Behaviours().Where(b => !b._started && b.Live))
            {
                b._started = true;
                b.Send("Start");
            }
            while ((_fixedSteps + 1) * (double)Time.fixedDeltaTime <= _time + 1e-6)
            {
                _fixedSteps++;
                Each("FixedUpdate");
                foreach (var body in Object.FindObjectsByType<Rigidbody2D>(FindObjectsSortMode.None)) body.Step();
            }
            Each("Update");
            foreach (var c in _coroutines.ToList())
            {
                if (c._owner._destroyed || !c._owner.gameObject.activeInHierarchy) _coroutines.Remove(c);
                else if (c._wait switch { WaitForSeconds w => Time.time >= w._until, Coroutine inner => inner._done, _ => true }) Advance(c);
            }
            DG.Tweening.DOTween.Update(Time.deltaTime);
            if (_pendingScene >= 0) Load(_pendingScene);
        }

        static List<MonoBehaviour> Behaviours() =>
            Object.FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None).Where(b => b.enabled).ToList();

        static void Each(string message)
        {
            foreach (var b in Behaviours().Where(b => b._started))
                if (b.Live) b.Send(message);
        }

        internal static Coroutine Run(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { _routine = routine, _owner = owner };
            _coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            if (c._routine.MoveNext()) c._wait = c._routine.Current;
            else
            {
                c._done = true;
                _coroutines.Remove(c);
            }
        }

        // The old scene's objects go, but those kept with DontDestroyOnLoad; then the new one is built.
        public static void Load(int buildIndex)
        {
            _pendingScene = -1;
            foreach (var g in Objects.Where(g => g.transform.parent == null && !g._keep).ToList()) g.Kill();
            SceneManager._active = buildIndex;
            _building++;
            SceneManager._scenes[buildIndex]();
            _building--;
            foreach (var g in Objects.Where(g => g.transform.parent == null).ToList()) Wake(g);
        }

        // Starts afresh: no objects, time zero, nothing pressed.
        public static void Reset()
        {
            foreach (var g in Objects.Where(g => g.transform.parent == null).ToList()) g.Kill();
            _coroutines.Clear();
            DG.Tweening.DOTween._tweens.Clear();
            _time = Time.time = Time.frameCount = _fixedSteps = Application.targetFrameRate = 0;
            _pendingScene = -1;
            Application.QuitRequested = false;
            InputSystem.Mouse.current = new();
            InputSystem.Keyboard.current = new();
        }

        public static void KeepAsPrefab(GameObject root) => Objects.RemoveAll(root.Hierarchy().Contains);

        // Awake once, when first active.
        internal static void Wake(GameObject root)
        {
            foreach (var g in root.Hierarchy().ToList())
                foreach (var b in g._components.OfType<Behaviour>().Where(b => !b._awake).ToList())
                    if (g.activeInHierarchy)
                    {
                        b._awake = true;
                        b.Send("Awake");
                    }
        }

        internal static Component Attach(GameObject go, Component c)
        {
            c.gameObject = go;
            go._components.Add(c);
            // As the serializer leaves them: events and lists are never null.
            foreach (var field in Serialized(c.GetType()))
                if (field.GetValue(c) == null && (typeof(UnityEventBase).IsAssignableFrom(field.FieldType) || IsList(field.FieldType)))
                    field.SetValue(c, Activator.CreateInstance(field.FieldType));
            // An Image gets a RectTransform as an extra component beside the Transform; in Unity
            // the RectTransform replaces the Transform.
            if (c is UI.Image) go.AddComponent<RectTransform>();
            if (_building == 0 && c is Behaviour && go.activeInHierarchy) Wake(go);
            return c;
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static IEnumerable<FieldInfo> Serialized(Type type)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(GameObject); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeFieldAttribute)))
                        yield return f;
        }

        // A fresh copy of the hierarchy: each component a new instance, its fields set afterwards.
        internal static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer, _active = source._active };
            copy.transform._local = source.transform._local;
            copy.transform._angle = source.transform._angle;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source._components.Skip(1))
                map[c] = Attach(copy, (Component)Activator.CreateInstance(c.GetType()));
            foreach (var child in source.transform._children)
                Clone(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        // References inside the copied hierarchy point at their copies; events and lists are new.
        internal static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out var copy)) return copy;
            if (value is UnityEventBase) return Activator.CreateInstance(value.GetType());
            if (value == null || !IsList(value.GetType())) return value;
            var list = (IList)Activator.CreateInstance(value.GetType());
            foreach (var item in (IList)value) list.Add(Remap(item, map));
            return list;
        }
    }
}
