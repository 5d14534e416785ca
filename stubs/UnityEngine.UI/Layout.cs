// Stand-in for Unity's UI layout (UnityEngine.UI): LayoutElement, LayoutGroup, VerticalLayoutGroup,
// GridLayoutGroup. Sizes come from the children's RectTransforms; the grid also places its children.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        private float m_PreferredWidth = -1f;
        private float m_PreferredHeight = -1f;

        /// <summary>-1 when not set.</summary>
        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        /// <summary>The children the layout counts: those active in the hierarchy.</summary>
        protected List<RectTransform> rectChildren
        {
            get
            {
                List<RectTransform> list = new List<RectTransform>();
                foreach (Transform child in transform)
                    if (child.gameObject.activeInHierarchy) list.Add((RectTransform)child);
                return list;
            }
        }

        public abstract float preferredHeight { get; }
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
        /// <summary>Sum of the children's heights (a LayoutElement's preferredHeight when set).</summary>
        public override float preferredHeight
        {
            get
            {
                List<RectTransform> children = rectChildren;
                float h = 0f;
                foreach (RectTransform c in children)
                {
                    LayoutElement le = c.GetComponent<LayoutElement>();
                    h += le != null && le.preferredHeight >= 0f ? le.preferredHeight : c.sizeDelta.y;
                }
                return h;
            }
        }
    }

    /// <summary>Rows from the upper left corner, as many cells per row as the width holds (at least one).</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        private Vector2 m_CellSize = new Vector2(100f, 100f);

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }

        private int Columns
        {
            get
            {
                float width = ((RectTransform)transform).sizeDelta.x;
                return Math.Max(1, (int)Math.Floor((width + 0.001f) / m_CellSize.x));
            }
        }

        public override float preferredHeight
        {
            get
            {
                int rows = (rectChildren.Count + Columns - 1) / Columns;
                return Math.Max(0f, rows * m_CellSize.y);
            }
        }

        /// <summary>Places the children each frame, as Unity's layout pass does before drawing.</summary>
        private void LateUpdate()
        {
            RectTransform rt = (RectTransform)transform;
            float left = -rt.pivot.x * rt.sizeDelta.x;
            float top = (1f - rt.pivot.y) * rt.sizeDelta.y;
            int columns = Columns;
            List<RectTransform> children = rectChildren;
            for (int i = 0; i < children.Count; i++)
            {
                RectTransform c = children[i];
                c.sizeDelta = m_CellSize;
                float x = left + (i % columns) * m_CellSize.x + m_CellSize.x * c.pivot.x;
                float y = top - (i / columns) * m_CellSize.y - m_CellSize.y * (1f - c.pivot.y);
                c.localPosition = new Vector3(x, y, c.localPosition.z);
            }
        }
    }
}
