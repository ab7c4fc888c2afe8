// Stand-in for the Unity engine (not the real engine): Object with the engine's null semantics, Instantiate and
// Destroy at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        string _name;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>True while the object has not been destroyed (a destroyed object compares equal to null).</summary>
        internal virtual bool IsAlive => !_destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);

        static bool IsNull(Object o) => ReferenceEquals(o, null) || !o.IsAlive;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original);

        /// <summary>Marks the object to be destroyed at the end of the frame (or after t seconds).</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, Time.time + t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = Cloner.GameObjectOf(target);
            // The flag goes on the root of the given object's tree. Unity applies
            // DontDestroyOnLoad only to root objects, and when given a child it warns and does
            // nothing.
            if (go != null) go.transform.root.gameObject._keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.Objects.Where(g => g.IsAlive).SelectMany(g => g.GetComponents<Component>()).OfType<T>().ToArray();
    }

    /// <summary>Copies a prefab template or a live object the way the engine does: the whole tree, components with
    /// their fields, references inside the tree pointing at the copies; Awake runs once the copy is complete.</summary>
    static class Cloner
    {
        internal static GameObject GameObjectOf(Object o) => o is GameObject g ? g : (o as Component)?.gameObject;

        internal static Object Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = GameObjectOf(original);
            if (source == null) throw new ArgumentException("Only game objects and components can be instantiated here.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            using (Engine.DeferAwake())
            {
                copy = CopyTree(source, null, map);
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
                }
                copy.name = source.name + "(Clone)";
                // The copy of a live object is placed under the original's parent. Unity's
                // Instantiate without a parent argument puts the clone at the scene root.
                if (!source._isAsset && source.transform.parent != null) copy.transform.SetParent(source.transform.parent, false);
            }
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name);
            go.tag = source.tag;
            map[source] = go;
            map[source.transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            foreach (var c in source.Components)
            {
                if (c is Transform || !c.IsAlive) continue;
                var required = go.Components.FirstOrDefault(x => x.GetType() == c.GetType() && !map.Values.Contains(x));
                map[c] = required ?? go.AddComponent(c.GetType());
            }
            foreach (Transform child in source.transform)
            {
                if (child.IsAlive) CopyTree(child.gameObject, go.transform, map);
            }
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Every field is copied, private ones included, unless it is marked NonCloned.
                    // Unity copies only serialized fields and leaves the rest at their defaults.
                    if (f.IsDefined(typeof(NonClonedAttribute))) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out var mapped)) return mapped;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            var type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }

    /// <summary>Marks a stand-in field that holds run-time state, not serialized data: Instantiate does not copy it.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    sealed class NonClonedAttribute : Attribute
    {
    }
}
