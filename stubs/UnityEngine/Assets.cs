// Stand-in for the Unity engine's assets and built-in components: ScriptableObject, TextAsset, Sprite, Material,
// Gradient, UIVertex, Camera, Canvas, CanvasGroup, Animator, Collider, Collider2D.
using System;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }
    }

    /// <summary>Art is missing here: sprites are blank placeholders that only carry a name.</summary>
    public class Sprite : Object { internal Sprite() { } }

    public class Material : Object
    {
        internal Material() { }
        public Material(Material source) { name = source.name; }

        /// <summary>No shader here: the value is not kept.</summary>
        public void SetFloat(string property, float value) { }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    /// <summary>Linear blend between keys; alpha comes from alphaKeys (opaque by default).</summary>
    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// The array is kept and returned as is, so editing the returned array changes the
        /// gradient; Unity copies it on get and set.
        /// </summary>
        public GradientColorKey[] colorKeys { get; set; } = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys { get; set; } = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Color Evaluate(float time)
        {
            Color c = Sample(colorKeys, time, k => k.time, k => k.color, (a, b, t) => Color.Lerp(a, b, t));
            c.a = Sample(alphaKeys, time, k => k.time, k => k.alpha, (a, b, t) => Mathf.Lerp(a, b, t));
            return c;
        }

        private static V Sample<K, V>(K[] keys, float time, Func<K, float> at, Func<K, V> value, Func<V, V, float, V> lerp)
        {
            K[] sorted = (K[])keys.Clone();
            Array.Sort(sorted, (a, b) => at(a).CompareTo(at(b)));
            if (time <= at(sorted[0])) return value(sorted[0]);
            for (int i = 1; i < sorted.Length; i++)
            {
                if (time <= at(sorted[i]))
                {
                    float span = at(sorted[i]) - at(sorted[i - 1]);
                    return lerp(value(sorted[i - 1]), value(sorted[i]), span <= 0 ? 1f : (time - at(sorted[i - 1])) / span);
                }
            }
            return value(sorted[sorted.Length - 1]);
        }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;

        public static UIVertex simpleVert
        {
            get { return new UIVertex { color = new Color32(255, 255, 255, 255) }; }
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>The first active, enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Scene.Objects())
                {
                    if (go.m_Destroyed || go.tag != "MainCamera") continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.isActiveAndEnabled) return c;
                }
                return null;
            }
        }

        /// <summary>No projection: the viewport spans the screen around the camera's x/y.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            Vector3 cam = transform.position;
            return new Vector3(cam.x + (p.x - 0.5f) * Screen.width, cam.y + (p.y - 0.5f) * Screen.height, cam.z + p.z);
        }
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    /// <summary>No animation is played.</summary>
    public class Animator : Behaviour
    {
        public void Play(string stateName, int layer, float normalizedTime) { }
        public void SetTrigger(string name) { }
    }

    public class Collider : Component { }

    public class Collider2D : Behaviour { }
}
