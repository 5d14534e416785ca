// Stand-in for the Unity engine's GameObject: components, activation, Find.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal RectTransform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsScene;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool isScene)
        {
            this.name = name;
            // Every object gets a RectTransform here, so `transform is RectTransform` holds even
            // for a plain object. In Unity a plain GameObject has a Transform, and that test is
            // false.
            m_Transform = new RectTransform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            m_IsScene = isScene;
            if (isScene) Scene.Register(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted here. Unity's tag setter throws a UnityException when the tag is
        /// not defined in the Tag Manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (m_IsScene && was != now)
            {
                if (now) Scene.Activate(this);
                else Scene.Deactivate(this);
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return m_Transform;
            foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                Type req = ((RequireComponent)a).m_Type;
                if (GetComponent(req) == null) AddComponent(req);
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && m_IsScene)
            {
                Scene.RegisterBehaviour(mb);
                if (activeInHierarchy) Scene.AwakeAndEnable(mb);
            }
            return c;
        }

        private static bool Live(Component c) { return !c.m_Destroyed; }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (Live(c) && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (Live(c) && c is T) return (T)(object)c;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
                if (Live(c) && c is T) list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                Collect(child.m_GameObject, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy) continue;
                T c = t.m_GameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        /// <summary>An active scene object by exact name; "a/b" is a path from an object named a.</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject go in Scene.Objects())
            {
                if (go.m_Destroyed || go.name != parts[0] || !go.activeInHierarchy) continue;
                if (name.StartsWith("/") && go.m_Transform.m_Parent != null) continue;
                if (parts.Length == 1) return go;
                Transform t = go.m_Transform.Find(parts[1]);
                if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
            }
            return null;
        }
    }
}
