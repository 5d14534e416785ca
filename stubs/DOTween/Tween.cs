// Stand-in for DOTween (DG.Tweening): Tween, Tweener, Sequence and the manager that steps them
// on the stand-in's frame loop. Values move linearly; easing is accepted and ignored.
using System;
using System.Collections.Generic;
using DG.Tweening.Plugins.Options;
using UnityEngine.StandIn;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only some of DOTween's eases are listed here, and their numbers differ from DOTween's:
    /// DOTween's Ease starts with Unset, so Linear is 0 here but 1 there, and a stored or cast int
    /// picks a different ease.
    /// </summary>
    public enum Ease { Linear, InSine, OutQuad, OutCubic, OutQuart, InBack, OutBack }

    public enum RotateMode { Fast, FastBeyond360 }

    public enum PathType { Linear, CatmullRom }

    /// <summary>
    /// DOTween's PathMode begins with Ignore and also has Sidescroller2D. Full3D and TopDown2D are
    /// 0 and 1 here but 1 and 2 there.
    /// </summary>
    public enum PathMode { Full3D, TopDown2D }

    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal bool autoKill = true;
        internal bool relative;
        internal bool speedBased;
        internal TweenCallback onComplete;
        internal Sequence parent;
        internal bool killed, playing = true, started, completed;
        internal float elapsed; // standalone: time since creation, delay included

        /// <summary>Length of one run: delay plus all loops (infinite when loops is -1).</summary>
        internal float Span
        {
            get { return loops < 0 ? float.PositiveInfinity : delay + duration * Math.Max(1, loops); }
        }

        internal bool TargetDestroyed
        {
            get
            {
                UnityEngine.Object o = target as UnityEngine.Object;
                return !ReferenceEquals(o, null) && o == null;
            }
        }

        /// <summary>Shows the tween at time t (delay included) of its run.</summary>
        internal void Goto(float t)
        {
            if (t < delay) return;
            if (!started)
            {
                started = true;
                Startup();
            }
            float full = loops < 0 ? float.PositiveInfinity : duration * Math.Max(1, loops);
            float local = t - delay;
            bool done = local >= full || (duration <= 0 && loops >= 0);
            Render(done ? full : local, done);
            if (done && !completed)
            {
                completed = true;
                if (onComplete != null) onComplete();
            }
        }

        internal virtual void Startup() { }

        internal abstract void Render(float t, bool done);

        /// <summary>Makes the tween ready to run its loop again (used by looping sequences).</summary>
        internal virtual void Rewind() { completed = false; }

        public void Kill(bool complete = false)
        {
            if (killed || parent != null) return;
            if (complete && loops >= 0) Goto(Span);
            killed = true;
            TweenManager.Remove(this);
        }

        public void Play() { if (!killed) playing = true; }
    }

    public class Tweener : Tween
    {
        private readonly Action m_Startup;
        private readonly Action<float> m_Apply;
        internal Func<float> distance;
        internal PathOptions pathOptions;

        internal Tweener(object target, float duration, Action<Tweener> startup, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            m_Startup = () => startup(this);
            m_Apply = apply;
            TweenManager.Add(this);
        }

        internal override void Startup()
        {
            m_Startup();
            if (speedBased)
            {
                float speed = duration;
                float d = distance == null ? 0f : distance();
                duration = speed > 0f ? d / speed : 0f;
            }
        }

        internal override void Render(float t, bool done)
        {
            float p;
            if (done || duration <= 0f) p = 1f;
            else
            {
                float pos = t - (float)Math.Floor(t / duration) * duration;
                p = pos / duration;
            }
            m_Apply(p);
        }
    }

    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        private readonly List<Item> m_Items = new List<Item>();
        private int m_DoneLoops;

        internal Sequence() { TweenManager.Add(this); }

        private Sequence Add(float at, Tween t)
        {
            if (t == null || t.killed || t.parent != null) return this;
            TweenManager.Remove(t);
            t.parent = this;
            m_Items.Add(new Item { at = at, tween = t });
            duration = Math.Max(duration, at + t.Span);
            return this;
        }

        public Sequence Append(Tween t) { return Add(duration, t); }
        public Sequence Insert(float atPosition, Tween t) { return Add(atPosition, t); }
        public Sequence AppendInterval(float interval) { duration += interval; return this; }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            m_Items.Add(new Item { at = atPosition, callback = callback });
            duration = Math.Max(duration, atPosition);
            return this;
        }

        internal override void Render(float t, bool done)
        {
            if (duration <= 0f)
            {
                Show(0f);
                return;
            }
            int loop = (int)Math.Floor(t / duration);
            if (done) loop = Math.Max(1, loops) - 1;
            while (m_DoneLoops < loop)
            {
                Show(duration);
                m_DoneLoops++;
                foreach (Item it in m_Items)
                {
                    it.fired = false;
                    if (it.tween != null) it.tween.Rewind();
                }
            }
            Show(done ? duration : t - loop * duration);
        }

        private void Show(float pos)
        {
            foreach (Item it in m_Items.ToArray())
            {
                if (pos < it.at) continue;
                if (it.callback != null)
                {
                    if (!it.fired)
                    {
                        it.fired = true;
                        it.callback();
                    }
                }
                else if (!it.tween.TargetDestroyed)
                {
                    it.tween.Goto(Math.Min(pos - it.at, it.tween.Span));
                }
            }
        }

        internal override void Rewind()
        {
            base.Rewind();
            m_DoneLoops = 0;
            foreach (Item it in m_Items)
            {
                it.fired = false;
                if (it.tween != null) it.tween.Rewind();
            }
        }
    }

    /// <summary>Steps every playing top-level tween once per frame of the stand-in's loop.</summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();
        private static bool s_Registered;

        internal static void Add(Tween t)
        {
            if (!s_Registered)
            {
                s_Registered = true;
                Player.AddTicker(Tick);
                Player.ResetHandlers += KillAll;
            }
            s_Tweens.Add(t);
        }

        internal static void Remove(Tween t) { s_Tweens.Remove(t); }

        internal static void KillAll()
        {
            foreach (Tween t in s_Tweens) t.killed = true;
            s_Tweens.Clear();
        }

        internal static List<Tween> All { get { return s_Tweens; } }

        private static void Tick(float dt)
        {
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (t.killed || !t.playing || t.parent != null) continue;
                try
                {
                    if (t.TargetDestroyed)
                    {
                        t.Kill();
                        continue;
                    }
                    t.elapsed += dt * UnityEngine.Time.timeScale;
                    t.Goto(Math.Min(t.elapsed, t.Span));
                    if (t.completed && !t.killed)
                    {
                        if (t.autoKill) t.Kill();
                        else t.playing = false;
                    }
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                    t.Kill();
                }
            }
        }
    }
}
