// Stand-in for UnityEngine (Unity engine core): coroutines and the yield instructions. Not Unity's code; written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    /// <summary>
    /// Unlike Unity, where WaitForSecondsRealtime is a CustomYieldInstruction that the engine steps
    /// as an enumerator, this stub derives it from YieldInstruction. Run stores the realtime
    /// deadline when the instruction is yielded, and Ready compares Time.s_realtime against that
    /// deadline.
    /// </summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSecondsRealtime(float time) { m_seconds = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// Unlike Unity, where WaitUntil is a CustomYieldInstruction, this stub derives it from
    /// YieldInstruction. Ready calls the predicate on every pass that is not end-of-frame, starting
    /// the frame after the yield, until the predicate returns true.
    /// </summary>
    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        static readonly List<Coroutine> s_running = new List<Coroutine>();

        readonly Component m_owner;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        object m_wait;
        int m_frame;
        double m_until;
        bool m_done;

        Coroutine(Component owner, IEnumerator routine)
        {
            m_owner = owner;
            m_stack.Push(routine);
        }

        internal static Coroutine Start(Component owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            s_running.Add(c);
            c.Run();
            return c;
        }

        internal static void StopAll(Component owner)
        {
            foreach (Coroutine c in s_running)
            {
                if (ReferenceEquals(c.m_owner, owner)) c.m_done = true;
            }
        }

        internal static void Clear() { s_running.Clear(); }

        internal static void Pass(bool endOfFrame)
        {
            foreach (Coroutine c in s_running.ToArray())
            {
                if (c.Ready(endOfFrame)) c.Run();
            }
            s_running.RemoveAll(c => c.m_done);
        }

        bool Ready(bool endOfFrame)
        {
            if (m_done || Time.s_frame < m_frame) return false;
            if (m_wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (m_wait is WaitForSeconds) return Time.s_time + 1e-6 >= m_until;
            if (m_wait is WaitForSecondsRealtime) return Time.s_realtime + 1e-6 >= m_until;
            if (m_wait is WaitUntil u) return u.m_predicate();
            if (m_wait is Coroutine c) return c.m_done;
            return true;
        }

        void Run()
        {
            while (!m_done)
            {
                IEnumerator top = m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    m_done = true;
                    return;
                }
                if (m_done) return;
                if (!more)
                {
                    m_stack.Pop();
                    m_done = m_stack.Count == 0;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    m_stack.Push(nested);
                    continue;
                }
                m_wait = y;
                m_frame = Time.s_frame + 1;
                if (y is WaitForSeconds w) m_until = Time.s_time + w.m_seconds;
                else if (y is WaitForSecondsRealtime r) m_until = Time.s_realtime + r.m_seconds;
                else if (y is WaitForEndOfFrame && !Engine.s_inEndOfFrame) m_frame = Time.s_frame;
                return;
            }
        }
    }
}
