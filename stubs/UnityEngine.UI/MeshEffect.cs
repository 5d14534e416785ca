// Stand-in for Unity's UI mesh modifiers (UnityEngine.UI): VertexHelper, the vertex and triangle
// lists of a UI mesh, and BaseMeshEffect, whose ModifyMesh edits them.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        private readonly List<UIVertex> m_Verts = new List<UIVertex>();
        private readonly List<int> m_Indices = new List<int>();

        public int currentVertCount { get { return m_Verts.Count; } }

        public void Clear()
        {
            m_Verts.Clear();
            m_Indices.Clear();
        }

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0)
        {
            UIVertex v = UIVertex.simpleVert;
            v.position = position;
            v.color = color;
            m_Verts.Add(v);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Verts[i]; }

        public void SetUIVertex(UIVertex vertex, int i) { m_Verts[i] = vertex; }

        /// <summary>One vertex per triangle corner, in triangle order (shared corners repeat).</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in m_Indices) stream.Add(m_Verts[i]);
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }
}
