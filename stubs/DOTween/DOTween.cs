// Stand-in for DOTween's static entry (DG.Tweening.DOTween) and its chained settings
// (TweenSettingsExtensions): each setting returns the same tween.
using System;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence() { return new Sequence(); }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Tweens.Float(null, getter, setter, endValue, duration);
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// The ease is dropped in this stub; DOTween applies it.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetAutoKill<T>(this T t) where T : Tween { t.autoKill = true; return t; }
        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween { t.relative = isRelative; return t; }
        public static T SetSpeedBased<T>(this T t) where T : Tween { t.speedBased = true; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
