// Stand-in for Unity's coroutines (UnityEngine): Coroutine, WaitForSeconds, WaitForEndOfFrame and
// the scheduler that resumes them (null and WaitForSeconds after Update, WaitForEndOfFrame at the
// end of the frame; a yielded IEnumerator runs nested; a yielded Coroutine/AsyncOperation is awaited).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of the things a coroutine can yield.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>Resumes the coroutine after the given seconds of game time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Resumes the coroutine at the end of the frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>Handle of a running coroutine (returned even when it ended at once).</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Wait wait;
        internal int frame;          // frame in which the wait began
        internal double until;       // WaitForSeconds deadline
        internal object awaited;     // Coroutine or AsyncOperation

        internal enum Wait
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            Other
        }
    }

    /// <summary>The coroutine scheduler.</summary>
    internal static class CoroutineScheduler
    {
        private static readonly List<Coroutine> _running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException(nameof(routine));
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            c.stack.Push(routine);
            _running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine c)
        {
            if (c != null && c.owner == owner)
            {
                c.done = true;
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in _running)
            {
                if (c.owner == owner && ReferenceEquals(c.routine, routine))
                {
                    c.done = true;
                }
            }
        }

        /// <summary>Ends every coroutine whose owner is destroyed or inactive.</summary>
        internal static void StopOrphans()
        {
            foreach (Coroutine c in _running)
            {
                if (!c.done && (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy))
                {
                    c.done = true;
                }
            }
        }

        /// <summary>Resumes the coroutines waiting on null, seconds, or another operation (after Update).</summary>
        internal static void ResumeAfterUpdate()
        {
            foreach (Coroutine c in _running.ToArray())
            {
                if (c.done || c.frame >= Time.frameCount)
                {
                    continue;
                }
                bool ready = c.wait == Coroutine.Wait.NextFrame
                    || (c.wait == Coroutine.Wait.Seconds && Time.now >= c.until - 1e-6)
                    || (c.wait == Coroutine.Wait.Other && IsFinished(c.awaited));
                if (ready)
                {
                    Step(c);
                }
            }
            _running.RemoveAll(c => c.done);
        }

        /// <summary>Resumes the coroutines waiting for the end of this frame.</summary>
        internal static void ResumeEndOfFrame()
        {
            foreach (Coroutine c in _running.ToArray())
            {
                if (!c.done && c.wait == Coroutine.Wait.EndOfFrame && c.frame <= Time.frameCount)
                {
                    Step(c);
                }
            }
            _running.RemoveAll(c => c.done);
        }

        private static bool IsFinished(object awaited)
        {
            if (awaited is Coroutine other)
            {
                return other.done;
            }
            if (awaited is AsyncOperation op)
            {
                return op.isDone;
            }
            return true;
        }

        /// <summary>Runs the coroutine up to its next yield and records what it waits for.</summary>
        private static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                    return;
                }
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    return;
                }
                if (c.done)
                {
                    return; // stopped from inside its own body
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.done = true;
                    }
                    continue;
                }
                object current = top.Current;
                c.frame = Time.frameCount;
                c.awaited = null;
                if (current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds seconds)
                {
                    c.wait = Coroutine.Wait.Seconds;
                    c.until = Time.now + seconds.seconds;
                }
                else if (current is WaitForEndOfFrame)
                {
                    c.wait = Coroutine.Wait.EndOfFrame;
                }
                else if (current is Coroutine || current is AsyncOperation)
                {
                    c.wait = Coroutine.Wait.Other;
                    c.awaited = current;
                }
                else
                {
                    c.wait = Coroutine.Wait.NextFrame;
                }
                return;
            }
        }
    }
}
