// Stand-in for the Unity engine, not the engine itself: objects, components and the scene graph,
// written for this project from the calls that src/ and host/ make, with only those members.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal virtual bool gone => false;

        static bool Missing(Object o) => o is null || o.gone;
        public static bool operator ==(Object a, Object b) => Missing(a) ? Missing(b) : !Missing(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Missing(o);
        public override bool Equals(object o) => this == o as Object;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>The object goes at the end of the frame; from now on it compares equal to null.</summary>
        public static void Destroy(Object obj)
        {
            // Only a GameObject is accepted here, so a component passed in fails the cast, where
            // Unity would remove just that component; Unity also keeps the object non-null until
            // the frame ends.
            var go = (GameObject)obj;
            go.Kill();
            Engine.doomed.Add(go);
        }

        /// <summary>
        /// Unity also takes a component here and keeps its GameObject, while this cast throws for
        /// one.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.InScene<T>().ToArray();

        /// <summary>
        /// Copies the whole hierarchy with its components' fields; what pointed inside the original points
        /// at the copy's own. The copy is in the scene and gets Awake at once.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = Clone(original as GameObject ?? ((Component)(Object)original).gameObject, null, map);
            copy.name += "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            foreach (var b in copy.All<MonoBehaviour>()) Engine.Awake(b);
            return (T)map[original];
        }

        static GameObject Clone(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name, original.transform.GetType()) { tag = original.tag, layer = original.layer };
            if (parent is not null) copy.transform.SetParent(parent);
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var c in original.components.Skip(1)) map[c] = copy.AddComponent(c.GetType());
            foreach (var child in original.transform.children) Clone(child.go, copy.transform, map);
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (var type = from.GetType(); type != typeof(Object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value is Object && map.TryGetValue(value, out var mine)) return mine;
            if (value is UnityEvent e) return e.Copy(v => Remap(v, map));
            if (value is not Object[] array) return value;
            var copy = (Array)array.Clone();
            for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array[i], map), i);
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        /// <summary>
        /// Any string is taken here; Unity throws when a tag is set that the project does not
        /// define.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed, kept;
        internal override bool gone => destroyed;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var transformType = components.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform);
            transform = (Transform)AddComponent(transformType);
            Engine.roots.Add(this);
            foreach (var type in components)
                if (type != transformType) AddComponent(type);
        }

        /// <summary>The stand-in's own: a prefab, kept out of the scene; Instantiate puts copies in.</summary>
        public static GameObject Prefab(string name)
        {
            var prefab = new GameObject(name);
            Engine.roots.Remove(prefab);
            return prefab;
        }

        public static GameObject Find(string name) => Engine.Scene().FirstOrDefault(g => g.name == name);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.go = this;
            components.Add(c);
            // As the engine's serializer does, events are never left null.
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (f.FieldType == typeof(UnityEvent) && f.GetValue(c) == null) f.SetValue(c, new UnityEvent());
            return c;
        }

        internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.go.Tree()).Prepend(this);

        internal IEnumerable<T> All<T>() => Tree().SelectMany(g => g.components.OfType<T>());

        internal void Kill()
        {
            foreach (var g in Tree()) g.destroyed = true;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        internal override bool gone => go.destroyed;

        public T GetComponent<T>() => go.GetComponent<T>();

        /// <summary>The object itself first, then its children, depth first.</summary>
        public T GetComponentInChildren<T>() => go.All<T>().FirstOrDefault();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public void Invoke(string methodName, float time) => Engine.Schedule(this, methodName, time, 0);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.Schedule(this, methodName, time, repeatRate);
    }

    /// <summary>Nothing in this game rotates, so a position is the parent's position plus the local one.</summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        [NonSerialized] Transform _parent;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            // Parent scale is left out, whereas Unity scales the local position by the parents'
            // scale.
            get => _parent is null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent is null ? value : value - _parent.position;
        }

        public Transform parent { get => _parent; set => SetParent(value); }
        public int childCount => children.Count;

        public void SetParent(Transform newParent)
        {
            var world = position;
            if (_parent is null) Engine.roots.Remove(go); else _parent.children.Remove(this);
            _parent = newParent;
            if (newParent is null) Engine.roots.Add(go); else newParent.children.Add(this);
            position = world;
        }

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Only direct children match by exact name; Unity also takes a path such as a/b.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);

        public void Translate(Vector3 translation) => localPosition += translation;
    }

    public class RectTransform : Transform
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The required type is ignored, so AddComponent never adds it as Unity does.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
        }
    }
}
