// Stand-in for the Unity engine's Transform and RectTransform (hierarchy, local and world placement).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        private Vector3 m_LocalPosition;
        private Quaternion m_LocalRotation = Quaternion.identity;
        private Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 local)
        {
            return position + rotation * Vector3.Scale(lossyScale, local);
        }

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (world - position);
            Vector3 s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }

        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index) { return m_Children[index]; }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            for (Transform t = p; t != null; t = t.m_Parent)
                if (t == this) throw new InvalidOperationException("Can't parent a transform under itself");
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = m_GameObject.activeInHierarchy;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(ps.x == 0 ? scale.x : scale.x / ps.x, ps.y == 0 ? scale.y : scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
            }
            bool now = m_GameObject.activeInHierarchy;
            if (m_GameObject.m_IsScene && was != now)
            {
                if (now) Scene.Activate(m_GameObject);
                else Scene.Deactivate(m_GameObject);
            }
        }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        /// <summary>
        /// A root transform always reports index 0 here, and SetSiblingIndex leaves it in place.
        /// Unity orders root objects within their scene.
        /// </summary>
        public int GetSiblingIndex() { return m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null) return;
            List<Transform> list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        /// <summary>Child by name, or a path of child names separated by '/'.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform found = null;
                foreach (Transform c in t.m_Children)
                    if (!c.m_Destroyed && c.m_GameObject.name == part) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }

        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

        internal void CopyFrom(Transform src)
        {
            m_LocalPosition = src.m_LocalPosition;
            m_LocalRotation = src.m_LocalRotation;
            m_LocalScale = src.m_LocalScale;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Taken as the local x/y, ignoring anchors and the parent's rect. In Unity it is measured
        /// from the anchors' reference point, so it matches local x/y only in some layouts.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }

        internal void CopyRectFrom(RectTransform src)
        {
            CopyFrom(src);
            anchorMin = src.anchorMin;
            anchorMax = src.anchorMax;
            sizeDelta = src.sizeDelta;
            pivot = src.pivot;
        }
    }
}
