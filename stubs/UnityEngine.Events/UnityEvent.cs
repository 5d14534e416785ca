// Stand-in for Unity's UnityEngine.Events: UnityAction and UnityEvent (runtime listeners only).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>Listeners added at run time are not copied by Instantiate, as in Unity.</summary>
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private List<UnityAction> m_Calls;

        public void AddListener(UnityAction call)
        {
            if (m_Calls == null) m_Calls = new List<UnityAction>();
            m_Calls.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            if (m_Calls != null) m_Calls.RemoveAll(c => c.Equals(call));
        }

        public void RemoveAllListeners() { m_Calls = null; }

        public void Invoke()
        {
            if (m_Calls == null) return;
            foreach (UnityAction call in m_Calls.ToArray()) call();
        }
    }
}
