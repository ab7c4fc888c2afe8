// Stand-in for the Unity engine (not the real engine): the player loop that the host calls, the object list,
// Awake/Start/Update and the other messages by name, Invoke on the game clock, destruction at the end of the frame,
// scene loading and the quit request.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static bool BuildingAsset;
        internal static bool InFrame;

        static readonly List<List<Component>> _deferred = new List<List<Component>>();
        static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float due)> _toDestroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static string _pendingScene;
        static Collider2D _pressed;

        class InvokeEntry
        {
            public MonoBehaviour Target;
            public string Method;
            public float Due;
            public float Rate;
        }

        /// <summary>Every live object, in creation order.</summary>
        public static IEnumerable<GameObject> AllObjects => Objects.Where(o => o.IsAlive).ToArray();

        /// <summary>Runs the given number of seconds in frames of the given length.</summary>
        public static void Advance(float seconds, float frame = 1f / 60f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += frame) Step(frame);
        }

        /// <summary>One frame: input, mouse messages, Start and Update, due Invokes, animators, destruction, scene
        /// loading.</summary>
        public static void Step(float dt)
        {
            InFrame = true;
            Time.deltaTime = dt;
            Time.time += dt;
            Input.BeginFrame();
            MouseMessages();

            var behaviours = Live<MonoBehaviour>();
            foreach (var b in behaviours)
            {
                if (!b._started && b.enabled && b.IsAlive) { b._started = true; Call(b, "Start"); }
            }
            foreach (var b in behaviours)
            {
                if (b._started && b.enabled && b.IsAlive) Call(b, "Update");
            }

            RunInvokes();
            foreach (var a in Live<Animator>())
            {
                if (a.IsAlive) Guard(() => a.Tick(dt));
            }
            DestroyDue();
            InFrame = false;
            if (_pendingScene != null)
            {
                var scene = _pendingScene;
                _pendingScene = null;
                LoadScene(scene);
            }
        }

        /// <summary>Destroys every object and clears the clock, input, logs and timers (a fresh start for tests).</summary>
        public static void Reset()
        {
            foreach (var go in Objects.ToArray()) DestroyNow(go);
            Objects.Clear();
            _invokes.Clear();
            _toDestroy.Clear();
            _deferred.Clear();
            _pendingScene = null;
            _pressed = null;
            Time.time = 0f;
            Time.deltaTime = 0f;
            Input.Reset();
            Application.QuitRequested = false;
            Debug.Lines.Clear();
            AudioSource.Started.Clear();
        }

        static T[] Live<T>() => Objects.Where(o => o.IsAlive).SelectMany(o => o.Components).Where(c => c.IsAlive).OfType<T>().ToArray();

        /// <summary>
        /// Only OnMouseUpAsButton is sent, and only to the collider that Physics2D.OverlapPoint
        /// picks; Unity also sends OnMouseDown, OnMouseUp, OnMouseDrag and the enter, over and exit
        /// messages.
        /// </summary>
        static void MouseMessages()
        {
            var point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (Input.GetMouseButtonDown(0)) _pressed = Physics2D.OverlapPoint(point);
            if (Input.GetMouseButtonUp(0))
            {
                var pressed = _pressed;
                _pressed = null;
                if (pressed != null && pressed.enabled && pressed.OverlapPoint(point)) pressed.gameObject.SendMessage("OnMouseUpAsButton");
            }
        }

        /// <summary>Nearest the camera: smallest z, then the front-most sorting layer, then the highest order.</summary>
        internal static Collider2D Frontmost(IEnumerable<Collider2D> colliders) =>
            colliders.OrderBy(c => c.transform.position.z)
                .ThenByDescending(c => c.GetComponent<SpriteRenderer>()?.sortingLayerID ?? 0)
                .ThenByDescending(c => c.GetComponent<SpriteRenderer>()?.sortingOrder ?? 0)
                .FirstOrDefault();

        // ---- creation and messages

        internal static IDisposable DeferAwake()
        {
            var list = new List<Component>();
            _deferred.Add(list);
            return new Scope(() =>
            {
                _deferred.Remove(list);
                foreach (var c in list) Awake(c);
            });
        }

        sealed class Scope : IDisposable
        {
            readonly Action _onDispose;
            public Scope(Action onDispose) { _onDispose = onDispose; }
            public void Dispose() => _onDispose();
        }

        internal static void Created(Component c)
        {
            if (_deferred.Count > 0) _deferred[_deferred.Count - 1].Add(c);
            else Awake(c);
        }

        static void Awake(Component c)
        {
            if (!(c is MonoBehaviour mb) || !mb.IsAlive) return;
            Call(mb, "Awake");
        }

        /// <summary>Calls the named method, public or private, without arguments; an exception is logged, as the
        /// engine does, and the frame goes on.</summary>
        internal static void Call(MonoBehaviour target, string name)
        {
            var m = FindMethod(target.GetType(), name);
            if (m != null) Guard(() => m.Invoke(target, null));
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                var inner = e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e;
                Debug.LogException(inner);
                Console.Error.WriteLine(inner);
            }
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0);
            }
            return _methods[(type, name)] = found;
        }

        // ---- Invoke

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float rate) =>
            _invokes.Add(new InvokeEntry { Target = target, Method = method, Due = Time.time + delay, Rate = rate });

        internal static void CancelInvokes(MonoBehaviour target, string method) =>
            _invokes.RemoveAll(i => ReferenceEquals(i.Target, target) && (method == null || i.Method == method));

        internal static bool IsInvoking(MonoBehaviour target, string method) =>
            _invokes.Any(i => ReferenceEquals(i.Target, target) && i.Method == method);

        static void RunInvokes()
        {
            var due = _invokes.Where(i => i.Due <= Time.time + 1e-5f).OrderBy(i => i.Due).ToList();
            foreach (var entry in due)
            {
                if (!_invokes.Contains(entry)) continue;
                if (!entry.Target.IsAlive) { _invokes.Remove(entry); continue; }
                if (entry.Rate > 0f) entry.Due += entry.Rate;
                else _invokes.Remove(entry);
                Call(entry.Target, entry.Method);
            }
        }

        // ---- destruction

        internal static void ScheduleDestroy(Object obj, float due) => _toDestroy.Add((obj, due));

        static void DestroyDue()
        {
            var due = _toDestroy.Where(d => d.due <= Time.time + 1e-5f).ToList();
            _toDestroy.RemoveAll(d => d.due <= Time.time + 1e-5f);
            foreach (var (obj, _) in due) DestroyNow(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go._destroyed) return;
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                // Components are only flagged as destroyed; no OnDisable or OnDestroy is called,
                // unlike Unity, which sends both to each destroyed MonoBehaviour.
                foreach (var c in go.Components) c._destroyed = true;
                go._destroyed = true;
                go.transform.DetachFromParent();
                Objects.Remove(go);
                _invokes.RemoveAll(i => ReferenceEquals(i.Target.gameObject, go));
            }
            else if (obj is Component c && !c._destroyed)
            {
                c._destroyed = true;
                c.gameObject.Detach(c);
                _invokes.RemoveAll(i => ReferenceEquals(i.Target, c));
            }
        }

        // ---- scenes

        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();

        /// <summary>Host: the code that builds the root objects of a scene.</summary>
        public static void RegisterScene(string name, Action builder) => _scenes[name] = builder;

        internal static string ActiveScene;

        internal static void LoadScene(string name)
        {
            if (InFrame) { _pendingScene = name; return; }
            // An unregistered scene name throws here, unlike Unity, which logs an error and loads
            // nothing.
            if (!_scenes.TryGetValue(name, out var builder)) throw new ArgumentException("Scene '" + name + "' is not registered");
            foreach (var go in Objects.ToArray())
            {
                if (go.IsAlive && !go.transform.root.gameObject._keepOnLoad) DestroyNow(go);
            }
            _toDestroy.RemoveAll(d => !d.obj.IsAlive);
            ActiveScene = name;
            using (DeferAwake()) builder();
        }
    }

    public static class Application
    {
        /// <summary>Host: true once the game has asked to quit; the host ends its loop.</summary>
        public static bool QuitRequested { get; internal set; }

        public static void Quit() => QuitRequested = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Loaded at the end of the current frame (at once when called between frames).</summary>
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);

        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };
    }
}

namespace UnityEngine.UI
{
    /// <summary>Placeholder: game files import this namespace without using a type of it.</summary>
    internal static class NamespacePlaceholder
    {
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>Placeholder: game files import this namespace without using a type of it.</summary>
    internal static class NamespacePlaceholder
    {
    }
}
