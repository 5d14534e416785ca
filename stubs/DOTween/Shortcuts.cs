// Stand-in for DOTween's shortcut extensions (ShortcutExtensions on Transform/Component and the
// DOTweenModuleUI ones on Graphic, Image, CanvasGroup, Slider), path tweens and their options.
using System;
using System.Collections.Generic;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Plugins.Options
{
    /// <summary>Settings of a path tween (DOPath): the SetLookAt orientation.</summary>
    public sealed class PathOptions
    {
        public bool lookAt;
        public float lookAhead;
        public Vector3 up = Vector3.up;
    }
}

namespace DG.Tweening
{
    /// <summary>Builds tweeners whose start value is read when they start (after their delay).</summary>
    internal static class Tweens
    {
        internal static Tweener Float(object target, Func<float> get, Action<float> set, float end, float duration)
        {
            float from = 0f, to = end;
            Tweener t = new Tweener(target, duration,
                tw => { from = get(); to = tw.relative ? from + end : end; },
                p => set(from + (to - from) * p));
            t.distance = () => Math.Abs(to - from);
            return t;
        }

        internal static Tweener Vector(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            Vector3 from = Vector3.zero, to = end;
            Tweener t = new Tweener(target, duration,
                tw => { from = get(); to = tw.relative ? from + end : end; },
                p => set(from + (to - from) * p));
            t.distance = () => (to - from).magnitude;
            return t;
        }

        internal static Tweener Color(object target, Func<Color> get, Action<Color> set, Color end, float duration)
        {
            Color from = end, to = end;
            return new Tweener(target, duration,
                tw => { from = get(); to = tw.relative ? from + end : end; },
                p => set(from + (to - from) * p));
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Tweens.Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Tweens.Float(target, () => target.localScale.y,
                y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Tweens.Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Tweens.Float(target, () => target.localPosition.x,
                x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Tweens.Float(target, () => target.localPosition.y,
                y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Tweens.Float(target, () => target.position.y,
                y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, duration);
        }

        /// <summary>Fast turns each axis the short way; FastBeyond360 goes to the given angles as they are.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = Vector3.zero, to = endValue;
            return new Tweener(target, duration,
                tw =>
                {
                    from = target.localEulerAngles;
                    to = tw.relative ? from + endValue : endValue;
                    if (mode == RotateMode.Fast && !tw.relative)
                        to = new Vector3(from.x + Shortest(from.x, to.x), from.y + Shortest(from.y, to.y), from.z + Shortest(from.z, to.z));
                },
                p => target.localRotation = Quaternion.Euler(from + (to - from) * p));
        }

        private static float Shortest(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        /// <summary>Moves the world position from where it is through the waypoints, at even speed along the lines between them.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // pathType, pathMode, resolution and gizmoColor are ignored, so this stub always runs
            // straight lines between waypoints, unlike DOTween, which curves a CatmullRom path.
            List<Vector3> points = new List<Vector3>();
            List<float> lengths = new List<float>();
            float total = 0f;
            Tweener t = null;
            t = new Tweener(target, duration,
                tw =>
                {
                    points.Clear();
                    lengths.Clear();
                    points.Add(target.position);
                    points.AddRange(path);
                    total = 0f;
                    lengths.Add(0f);
                    for (int i = 1; i < points.Count; i++)
                    {
                        total += (points[i] - points[i - 1]).magnitude;
                        lengths.Add(total);
                    }
                },
                p =>
                {
                    target.position = PointAt(points, lengths, total, p);
                    PathOptions o = t.pathOptions;
                    if (!o.lookAt) return;
                    Vector3 ahead = PointAt(points, lengths, total, Math.Min(1f, p + Math.Max(0.0001f, o.lookAhead)));
                    Vector3 dir = ahead - target.position;
                    if (dir.magnitude < 1e-5f) return;
                    float angle = (float)((Math.Atan2(dir.y, dir.x) - Math.Atan2(o.up.y, o.up.x)) * 180.0 / Math.PI);
                    target.rotation = Quaternion.Euler(0f, 0f, angle);
                });
            t.pathOptions = new PathOptions();
            t.distance = () => total;
            return t;
        }

        private static Vector3 PointAt(List<Vector3> points, List<float> lengths, float total, float p)
        {
            if (points.Count == 1 || total <= 0f) return points[points.Count - 1];
            float d = p * total;
            for (int i = 1; i < points.Count; i++)
            {
                if (d <= lengths[i])
                {
                    float seg = lengths[i] - lengths[i - 1];
                    float k = seg <= 0f ? 1f : (d - lengths[i - 1]) / seg;
                    return points[i - 1] + (points[i] - points[i - 1]) * k;
                }
            }
            return points[points.Count - 1];
        }

        /// <summary>Path tweens turn around z so that the "up" axis given points where the path goes.</summary>
        public static Tweener SetLookAt(this Tweener t, float lookAhead, Vector3? forwardDirection = null, Vector3? up = null)
        {
            // forwardDirection is ignored and only z is turned in this stub, unlike DOTween, which
            // orients the target in 3D unless the path mode is 2D.
            if (t.pathOptions == null) return t;
            t.pathOptions.lookAt = true;
            t.pathOptions.lookAhead = lookAhead;
            if (up.HasValue) t.pathOptions.up = up.Value;
            return t;
        }

        /// <summary>Kills the running (not nested) tweens of this target; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in TweenManager.All.ToArray())
            {
                if (!ReferenceEquals(t.target, target) || t.killed) continue;
                t.Kill(complete);
                n++;
            }
            return n;
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Tweens.Float(target, () => target.color.a,
                a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Tweens.Color(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return Tweens.Float(target, () => target.fillAmount, f => target.fillAmount = f, Mathf.Clamp01(endValue), duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Tweens.Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return Tweens.Float(target, () => target.value,
                v => target.value = snapping ? (float)Math.Round(v) : v, endValue, duration);
        }
    }
}
