// Stand-in for the Unity engine's object model: UnityEngine.Object, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextId;
        private readonly int m_InstanceId = ++s_NextId;
        private string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        /// <summary>
        /// This is plain reference equality, so a destroyed object's Equals(null) is false here.
        /// Unity's Equals compares as == does, which makes it true.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return m_InstanceId; }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static Object Instantiate(Object original) { return Serialization.Instantiate(original, null, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Serialization.Instantiate(original, parent, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Serialization.Instantiate(original, null, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Serialization.Instantiate(original, parent, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        /// <summary>Takes effect at the end of the frame (OnDisable/OnDestroy run then).</summary>
        public static void Destroy(Object obj) { if (obj) Scene.QueueDestroy(obj); }
        public static void DestroyImmediate(Object obj) { if (obj) Scene.DestroyNow(obj); }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject == null ? null : m_GameObject.transform; } }

        public override string name
        {
            get { return m_GameObject != null ? m_GameObject.name : base.name; }
            set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && m_GameObject != null && m_GameObject.activeInHierarchy && m_GameObject.m_IsScene && mb.m_Awoken)
                {
                    if (value) Scene.SendEnable(mb);
                    else Scene.SendDisable(mb);
                }
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_OnEnableCalled, m_Started, m_StartQueued;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) Coroutines.Stop(routine); }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
                if (c.m_Root == routine) Coroutines.Stop(c);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_Coroutines.ToArray()) Coroutines.Stop(c);
        }
    }
}
