// Stand-in for Unity's UnityEngine.GameObject: active state, tag, layer and the components it holds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool activeSelfFlag = true, template, keepOnLoad;

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get; internal set; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            Attach(transform = new Transform());
            EngineLoop.objects.Add(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public bool activeSelf => activeSelfFlag;
        // A template (EngineLoop.NewPrefab) is never active: its components wake only in its copies.
        public bool activeInHierarchy => activeSelfFlag && !template && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // A destroyed object ignores SetActive here and returns quietly, whereas Unity throws
            // a MissingReferenceException on a destroyed GameObject.
            if (value == activeSelfFlag || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            EngineLoop.HierarchyChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in r.types)
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            if (type == typeof(RectTransform) && transform is not RectTransform)
            {
                var rect = new RectTransform();
                rect.CopyFrom(transform);
                rect.gameObject = this;
                transform.ReplaceWith(rect);
                components[components.IndexOf(transform)] = rect;
                transform = rect;
            }
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy) EngineLoop.Wake(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => InChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        public T[] GetComponentsInParent<T>(bool includeInactive = false) => InParents(typeof(T), includeInactive).Cast<T>().ToArray();

        // Depth first, this object first; an object set inactive (and what is under it) only with includeInactive. As in Unity,
        // the search starts where it is called, also under an inactive parent (a popup fills its buttons before it is shown).
        IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeSelf) yield break;
            foreach (var c in components.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
            foreach (var child in transform.children.ToArray())
                foreach (var c in child.gameObject.InChildren(type, includeInactive)) yield return c;
        }

        IEnumerable<Component> InParents(Type type, bool includeInactive)
        {
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.components.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
        }
    }
}
