// Stand-in for the Unity engine's coroutines: Coroutine, the yield instructions, and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, Frame, Seconds, EndOfFrame, Child }

        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        internal Wait m_Wait;
        internal int m_WaitFrame;
        internal double m_WaitUntil;
        internal bool m_Done, m_Stopped;

        internal Coroutine() { }
    }

    /// <summary>Scaled time (Time.timeScale applies).</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
}

namespace UnityEngine.StandIn
{
    /// <summary>Runs coroutines: started at once up to their first yield, then resumed by the frame loop.</summary>
    internal static class Coroutines
    {
        private static readonly List<Coroutine> s_Waiting = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine();
            c.m_Owner = owner;
            c.m_Root = routine;
            c.m_Stack.Push(routine);
            owner.m_Coroutines.Add(c);
            s_Waiting.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            c.m_Stopped = true;
            c.m_Owner.m_Coroutines.Remove(c);
            s_Waiting.Remove(c);
        }

        internal static void Clear()
        {
            s_Waiting.Clear();
        }

        /// <summary>Resumes those waiting for a frame or for time (after Update), or for the end of the frame.</summary>
        internal static void Run(bool endOfFrame)
        {
            foreach (Coroutine c in s_Waiting.ToArray())
            {
                if (c.m_Stopped || c.m_Done) continue;
                bool ready;
                if (endOfFrame) ready = c.m_Wait == Coroutine.Wait.EndOfFrame;
                else if (c.m_Wait == Coroutine.Wait.Frame) ready = Time.s_FrameCount > c.m_WaitFrame;
                else if (c.m_Wait == Coroutine.Wait.Seconds) ready = Time.s_FrameCount > c.m_WaitFrame && Time.s_Time >= c.m_WaitUntil;
                else ready = false;
                if (ready) Step(c);
            }
        }

        private static void Step(Coroutine c)
        {
            c.m_Wait = Coroutine.Wait.None;
            while (!c.m_Stopped)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.m_Stopped) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                c.m_WaitFrame = Time.s_FrameCount;
                if (y is IEnumerator)
                {
                    c.m_Stack.Push((IEnumerator)y);
                    continue;
                }
                Coroutine child = y as Coroutine;
                if (child != null)
                {
                    if (child.m_Done) continue;
                    child.m_Waiters.Add(c);
                    c.m_Wait = Coroutine.Wait.Child;
                    return;
                }
                WaitForSeconds seconds = y as WaitForSeconds;
                if (seconds != null)
                {
                    c.m_Wait = Coroutine.Wait.Seconds;
                    c.m_WaitUntil = Time.s_Time + seconds.m_Seconds;
                    return;
                }
                c.m_Wait = y is WaitForEndOfFrame ? Coroutine.Wait.EndOfFrame : Coroutine.Wait.Frame;
                return;
            }
        }

        private static void Finish(Coroutine c)
        {
            c.m_Done = true;
            c.m_Owner.m_Coroutines.Remove(c);
            s_Waiting.Remove(c);
            foreach (Coroutine w in c.m_Waiters.ToArray())
                if (!w.m_Stopped && w.m_Wait == Coroutine.Wait.Child) Step(w);
            c.m_Waiters.Clear();
        }
    }
}
