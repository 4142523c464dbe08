/*
 * Stand-in for the engine's GameObject: a named, taggable holder of components with a Transform,
 * active or not in the hierarchy.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true, dontDestroy, prefabRoot;
        private readonly Transform t;

        public GameObject(string name) : this(name, false, null)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false, components)
        {
        }

        internal GameObject(string name, bool prefab, Type[] types)
        {
            this.name = name;
            prefabRoot = prefab;
            bool rect = types != null && Array.Exists(types, x => typeof(RectTransform).IsAssignableFrom(x));
            t = rect ? new RectTransform() : new Transform();
            Attach(t);
            Engine.Register(this);
            foreach (Type type in types ?? Type.EmptyTypes)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform => t;
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when the tag is not defined
        /// in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => activeFlag;
        public bool activeInHierarchy => activeFlag && (t.parentT == null || t.parentT.gameObject.activeInHierarchy);
        internal bool IsPrefab => t.root.gameObject.prefabRoot;

        public void SetActive(bool value)
        {
            if (activeFlag != value)
            {
                activeFlag = value;
                Engine.Refresh(this);
            }
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            Engine.Attached(c);
        }

        // A new component with no lifecycle call (see AddComponent and Engine.Clone).
        internal Component Create(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType)) return componentType.IsInstanceOfType(t) ? t : null;
            foreach (RequireComponent need in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(need.m_Type0) == null)
                {
                    AddComponent(need.m_Type0);
                }
            }
            Component c = Create(componentType);
            Engine.Created(c);
            return c;
        }

        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found) return found;
            }
            return default;
        }

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive, true);
            return found.Count > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive, false);
            return found.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform p = t; p != null; p = p.parentT)
            {
                if (includeInactive || p.gameObject.activeInHierarchy)
                {
                    T found = p.gameObject.GetComponent<T>();
                    if (found != null) return found;
                }
            }
            return default;
        }

        // Depth first through the children, skipping inactive objects unless asked not to.
        private bool Collect<T>(List<T> into, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy) return false;
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    into.Add(found);
                    if (firstOnly) return true;
                }
            }
            foreach (Transform child in t.children)
            {
                if (child.gameObject.Collect(into, includeInactive, firstOnly) && firstOnly) return true;
            }
            return false;
        }
    }
}
