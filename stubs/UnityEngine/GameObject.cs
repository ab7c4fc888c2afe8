// Stand-in for the Unity engine (not the real engine): GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool _isAsset;
        internal bool _keepOnLoad;

        public string tag { get; set; } = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            _isAsset = Engine.BuildingAsset;
            transform = new Transform();
            Attach(transform);
            if (!_isAsset) Engine.Objects.Add(this);
        }

        internal override bool IsAlive => !_destroyed;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (!_isAsset) Engine.Created(c);
            return c;
        }

        void Attach(Component c)
        {
            c._gameObject = this;
            Components.Add(c);
        }

        internal void Detach(Component c) => Components.Remove(c);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => Components.FirstOrDefault(c => c.IsAlive && type.IsInstanceOfType(c));

        public T[] GetComponents<T>() => Components.Where(c => c.IsAlive).OfType<T>().ToArray();

        /// <summary>
        /// includeInactive is ignored here, and children are searched only while alive. In Unity
        /// the flag decides whether components on inactive objects are included.
        /// </summary>
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>(GetComponents<T>());
            foreach (Transform child in transform)
            {
                if (child.IsAlive) result.AddRange(child.gameObject.GetComponentsInChildren<T>());
            }
            return result.ToArray();
        }

        /// <summary>Calls the named method (public or private) on every component that has it.</summary>
        public void SendMessage(string methodName)
        {
            foreach (var c in Components.ToArray())
            {
                if (c.IsAlive && c is MonoBehaviour mb) Engine.Call(mb, methodName);
            }
        }

        /// <summary>The first live object of that name (a path "a/b" looks below the object "a").</summary>
        public static GameObject Find(string name)
        {
            var parts = name.Trim('/').Split('/');
            foreach (var go in Engine.Objects.ToArray())
            {
                if (!go.IsAlive || go.name != parts[0]) continue;
                if (parts.Length == 1) return go;
                var t = go.transform.Find(string.Join("/", parts.Skip(1)));
                if (t != null) return t.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;

        public override string name
        {
            get { return _gameObject.name; }
            set { _gameObject.name = value; }
        }

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        internal override bool IsAlive => !_destroyed && _gameObject != null && _gameObject.IsAlive;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            // Setting enabled only stores the flag in this stub. Unity also calls OnEnable or
            // OnDisable on a MonoBehaviour whose object is active when the value changes.
            set { _enabled = value; }
        }
    }

    /// <summary>Engine messages (Awake, Start, Update, OnMouseUpAsButton) are found by name, public or
    /// private. Invoke and InvokeRepeating run on the game clock.</summary>
    public class MonoBehaviour : Behaviour
    {
        [NonCloned] internal bool _started;

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke() => Engine.CancelInvokes(this, null);

        public void CancelInvoke(string methodName) => Engine.CancelInvokes(this, methodName);

        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
    }
}
