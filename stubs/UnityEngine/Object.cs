// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour): hierarchy, activation, the script lifecycle, messages, Invoke,
// Instantiate and Destroy. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// No == operator is defined here, so a destroyed object still differs from null, unlike Unity,
    /// where a destroyed object compares equal to null.
    /// </summary>
    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var source = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<object, object>();
            var clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component) Remap((Component)pair.Value, map);
            // SetParent here keeps the clone's local values whatever worldPositionStays says,
            // unlike Unity, where true keeps the clone's world position.
            clone.transform.SetParent(parent, worldPositionStays);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source, map);
            foreach (var child in source.transform.children)
                CloneTree(child.gameObject, map).transform.Attach((Transform)map[source.transform]);
            return go;
        }

        // Fields that point into the cloned tree point at the clones; each UnityEvent is copied.
        static void Remap(Component c, Dictionary<object, object> map)
        {
            for (var t = c.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(c);
                    if (v == null || f.Name == "go") continue;
                    if (map.TryGetValue(v, out var mapped)) f.SetValue(c, mapped);
                    else if (v is UnityEvent e) f.SetValue(c, e.Copy());
                }
        }

        public static void Destroy(Object obj)
        {
            if (obj != null && !Engine.pendingDestroy.Contains(obj)) Engine.pendingDestroy.Add(obj);
        }

        public override string ToString() { return name; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;
        bool active = true;

        public string tag { get; set; } = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.go = this;
            components.Add(transform);
            inScene = true;
            Engine.roots.Add(this);
            foreach (var t in types) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal GameObject(GameObject source, Dictionary<object, object> map)
        {
            name = source.name; tag = source.tag; active = source.active;
            map[source] = this;
            foreach (var c in source.components)
            {
                var copy = c.CloneFor(this);
                map[c] = copy;
                components.Add(copy);
                if (copy is Transform tr) transform = tr;
            }
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!active || destroyed) return false;
                var parent = transform.parentT;
                return parent == null ? inScene : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was && !activeInHierarchy) Deactivate();
            else if (!was && activeInHierarchy) Activate();
        }

        public bool CompareTag(string value) { return tag == value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type) == null) AddComponent(r.m_Type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            // As Unity's serializer does, an event field is never null.
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (typeof(UnityEvent).IsAssignableFrom(f.FieldType) && f.GetValue(c) == null)
                    f.SetValue(c, Activator.CreateInstance(f.FieldType));
            components.Add(c);
            if (activeInHierarchy) c.Activate();
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        // The object itself is always searched; its children only while active, unless asked.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>(GetComponents<T>());
            foreach (var child in transform.children)
                if (includeInactive || child.gameObject.activeInHierarchy)
                    found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            return found.ToArray();
        }

        public void SendMessage(string methodName)
        {
            bool received = false;
            foreach (var c in components.ToArray())
                received |= c.Call(methodName);
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// Only a whole name is matched, whereas Unity's GameObject.Find also takes a path with '/'
        /// and walks the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.All().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        internal void Activate()
        {
            foreach (var c in components.ToArray()) c.Activate();
            foreach (var child in transform.children.ToArray())
                if (child.gameObject.activeInHierarchy) child.gameObject.Activate();
        }

        internal void Deactivate()
        {
            foreach (var c in components.ToArray()) c.Deactivate();
            foreach (var child in transform.children.ToArray())
                if (child.gameObject.active) child.gameObject.Deactivate();
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public new string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public bool CompareTag(string value) { return go.CompareTag(value); }
        public void SendMessage(string methodName) { go.SendMessage(methodName); }

        internal virtual Component CloneFor(GameObject owner)
        {
            // MemberwiseClone copies every field, private and unserialized ones too, and a clone
            // shares lists and any object outside the cloned tree with its source, whereas Unity's
            // Instantiate copies only serialized fields and gives each clone its own serialized
            // lists.
            var copy = (Component)MemberwiseClone();
            copy.go = owner;
            return copy;
        }

        internal virtual void Activate() { }
        internal virtual void Deactivate() { }

        // Calls a method of this name with no parameters, private ones too, as Unity's messages do.
        internal bool Call(string methodName)
        {
            var m = Engine.Method(GetType(), methodName);
            m?.Invoke(this, null);
            return m != null;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// There is no enabled property: a behaviour counts as enabled whenever its object is
        /// active in the hierarchy, unlike Unity, where a single script can be switched off on its
        /// own.
        /// </summary>
        internal bool awoken, onEnabled, started;

        public bool isActiveAndEnabled { get { return onEnabled && go.activeInHierarchy; } }

        internal override Component CloneFor(GameObject owner)
        {
            var copy = (Behaviour)base.CloneFor(owner);
            copy.awoken = copy.onEnabled = copy.started = false;
            return copy;
        }

        internal override void Activate()
        {
            if (!go.activeInHierarchy) return;
            if (!awoken) { awoken = true; Call("Awake"); }
            if (!onEnabled && go.activeInHierarchy) { onEnabled = true; Call("OnEnable"); }
        }

        internal override void Deactivate()
        {
            if (onEnabled) { onEnabled = false; Call("OnDisable"); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.Pending { target = this, method = methodName, time = Time.time + time, order = Engine.invokeOrder++ });
        }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(p => p.target == this && p.method == methodName);
        }
    }
}
