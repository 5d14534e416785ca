// Stand-in for Unity's UnityEngine.Events: UnityAction and UnityEvent (runtime listeners, and the
// calls a prefab sets in the editor).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>A call set in the editor and kept in the prefab: a public method without arguments of the target
    /// (on a GameObject: of its components).</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;

        public void Invoke()
        {
            Object[] targets = target is GameObject ? ((GameObject)target).GetComponents<Component>() : new Object[] { target };
            foreach (Object t in targets)
            {
                System.Reflection.MethodInfo method = t == null ? null : t.GetType().GetMethod(methodName, Type.EmptyTypes);
                if (method != null)
                {
                    method.Invoke(t, null);
                    return;
                }
            }
        }
    }

    /// <summary>Listeners added at run time are not copied by Instantiate, as in Unity; the editor's calls are.</summary>
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private List<UnityAction> m_Calls;
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public void AddListener(UnityAction call)
        {
            if (m_Calls == null) m_Calls = new List<UnityAction>();
            m_Calls.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            if (m_Calls != null) m_Calls.RemoveAll(c => c.Equals(call));
        }

        public void Invoke()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray()) call.Invoke();
            if (m_Calls == null) return;
            foreach (UnityAction call in m_Calls.ToArray()) call();
        }
    }
}
