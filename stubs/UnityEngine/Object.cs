// Stand-in for the Unity engine (UnityEngine.Object, GameObject, Component, Behaviour): the object
// model, hierarchy and lifecycle messages that the game's code relies on. Unity can't run here.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object o) { Destroy(o, 0); }
        public static void Destroy(Object o, float t) { if (!(o is null)) Player.Destroy(o, t); }
        public static void DestroyImmediate(Object o) { if (!(o is null)) Player.DestroyNow(o); }

        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Player.Instantiate(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Player.Instantiate(original, parent); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
        {
            T copy = (T)Player.Instantiate(original, parent);
            Transform t = copy is GameObject g ? g.transform : (copy as Component).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Player.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf_ = true, prefab, keepOnLoad;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types) : this(name, false)
        {
            foreach (Type t in types) AddComponent(t);
        }

        internal GameObject(string name, bool asPrefab)
        {
            this.name = name;
            prefab = asPrefab;
            // Every object gets a RectTransform here, whereas in Unity plain GameObjects get a
            // Transform and only UI objects get a RectTransform.
            transform = new RectTransform();
            transform.Attach(this);
            components.Add(transform);
            if (!asPrefab) Player.roots.Add(this);
        }

        public bool activeSelf { get { return activeSelf_; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && activeSelf_ && (transform.parent == null ? !prefab : transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelf_) return;
            bool was = activeInHierarchy;
            if (!value && was) Player.SendDisable(this);
            activeSelf_ = value;
            if (value && activeInHierarchy) Player.SendEnable(this);
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            Player.FillDefaults(c);
            if (activeInHierarchy) Player.Wake(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            Component c = components.FirstOrDefault(x => type.IsInstanceOfType(x) && !x.destroyed);
            // Unity returns null for a missing component, but here a missing engine type is added
            // on lookup, so the caller gets a new component instead.
            if (c == null && Player.IsEngineType(type)) c = AddComponent(Player.Concrete(type));
            return c;
        }
        public T[] GetComponents<T>() { return components.Where(x => !x.destroyed).OfType<T>().ToArray(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject g, bool inactive, List<T> list)
        {
            if (!inactive && !g.activeInHierarchy && !g.prefab) return;
            list.AddRange(g.GetComponents<T>());
            foreach (Transform child in g.transform.children.ToList()) Collect(child.gameObject, inactive, list);
        }

        public static GameObject Find(string name)
        {
            return Player.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }

        public void SendMessage(string method, object value = null) { Player.Send(this, method, value); }
    }

    public class Component : Object
    {
        GameObject owner;
        internal void Attach(GameObject g) { owner = g; }
        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool enabled_ = true;
        public bool enabled
        {
            get { return enabled_; }
            set
            {
                if (enabled_ == value) return;
                enabled_ = value;
                if (gameObject.activeInHierarchy) Player.EnabledChanged(this, value);
            }
        }
        public bool isActiveAndEnabled { get { return enabled_ && !destroyed && gameObject.activeInHierarchy; } }
    }
}
