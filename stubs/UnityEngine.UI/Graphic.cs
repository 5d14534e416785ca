// Stand-in for Unity's UI graphics (UnityEngine.UI): Graphic, MaskableGraphic, Image, Text and
// GraphicRaycaster. Nothing is drawn; the state the game reads and tweens is kept.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultMaterial;
        private Color m_Color = Color.white;
        private Material m_Material;
        private bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        /// <summary>Without a material of its own, a graphic shows (and returns) the shared default UI material.</summary>
        public virtual Material material
        {
            get
            {
                if (m_Material != null) return m_Material;
                if (s_DefaultMaterial == null) s_DefaultMaterial = Resources.Load<Material>("Default UI Material");
                return s_DefaultMaterial;
            }
            set { m_Material = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Filled }
        public enum FillMethod { Horizontal, Radial90, Radial360 }
        public enum OriginHorizontal { Left, Right }
        public enum Origin90 { TopRight = 2 }

        private Sprite m_Sprite;
        private Type m_Type;
        private FillMethod m_FillMethod = FillMethod.Radial360;
        private int m_FillOrigin;
        private bool m_FillClockwise = true;
        private float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; } }
        public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; } }
        public bool fillClockwise { get { return m_FillClockwise; } set { m_FillClockwise = value; } }

        /// <summary>Clamped to 0..1.</summary>
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : MaskableGraphic
    {
        private string m_Text = "";
        private int m_FontSize = 14;
        private TextAnchor m_Alignment = TextAnchor.UpperLeft;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }

        /// <summary>No font here: each line is fontSize high, and a line wraps when its characters,
        /// half a fontSize wide each, pass the rect's width.</summary>
        public float preferredHeight
        {
            get
            {
                if (m_Text.Length == 0) return 0f;
                float width = ((RectTransform)transform).sizeDelta.x;
                int lines = 0;
                foreach (string line in m_Text.Split('\n'))
                {
                    float lineWidth = line.Length * m_FontSize * 0.5f;
                    lines += width > 0f ? Math.Max(1, (int)Math.Ceiling(lineWidth / width)) : 1;
                }
                return lines * m_FontSize;
            }
        }
    }

    /// <summary>No raycasting here: views only switch it on and off.</summary>
    public class GraphicRaycaster : UIBehaviour { }
}
