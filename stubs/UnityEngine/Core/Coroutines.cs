// Stand-in for Unity's coroutines and yield instructions (UnityEngine): a plain scheduler stepped by EngineLoop,
// so the game's code can run without the engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
        /// <summary>Not a Unity API: other stand-ins' instructions (e.g. a tween's completion) say here while to wait.</summary>
        internal virtual bool IsWaiting => false;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    /// <summary>Unity's handle on a scene activation (SceneInstance.ActivateAsync); done once the loop completes it.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        /// <summary>
        /// Unity calls a handler added after completion at once; here a late subscriber is never
        /// called.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Finish()
        {
            isDone = true;
            completed?.Invoke(this);
        }

        internal override bool IsWaiting => !isDone;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int readyFrame, readyFixed;
        internal double until;
        internal bool done;

        internal override bool IsWaiting => !done;
    }

    internal static class Coroutines
    {
        internal enum Stage { Update, Fixed, EndOfFrame }

        private static readonly List<Coroutine> all = new List<Coroutine>();
        internal static bool inFixedStep, inEndOfFrame;
        internal static int fixedSteps;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            c.stack.Push(routine);
            all.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine, IEnumerator e)
        {
            foreach (var c in all)
                if (c.owner == (object)owner && (routine == null && e == null || c == routine || c.routine == e)) c.done = true;
            if (routine != null && routine.owner == (object)owner) routine.done = true;
        }

        internal static void Clear() => all.Clear();

        private static Stage StageOf(object wait) => wait is WaitForFixedUpdate ? Stage.Fixed : wait is WaitForEndOfFrame ? Stage.EndOfFrame : Stage.Update;

        private static bool Ready(Coroutine c) => c.wait switch
        {
            WaitForSeconds _ => Time.frameCount >= c.readyFrame && Time.t + 1e-5 >= c.until,
            WaitForFixedUpdate _ => fixedSteps >= c.readyFixed,
            WaitForEndOfFrame _ => Time.frameCount >= c.readyFrame,
            YieldInstruction y => !y.IsWaiting && Time.frameCount >= c.readyFrame,
            _ => Time.frameCount >= c.readyFrame,
        };

        /// <summary>Resumes, at this point of the frame, every coroutine whose wait is over.</summary>
        internal static void Run(Stage stage)
        {
            foreach (var c in all.ToArray())
                if (!c.done && StageOf(c.wait) == stage && Ready(c)) Advance(c);
            all.RemoveAll(c => c.done);
        }

        /// <summary>Runs the coroutine until its next wait; a yielded IEnumerator runs nested at once.</summary>
        private static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                // Only destruction ends a coroutine here; Unity also stops it when the owner's
                // GameObject is deactivated.
                if (c.stack.Count == 0 || c.owner.destroyed)
                {
                    c.done = true;
                    return;
                }
                var top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.owner);
                    c.done = true;
                    return;
                }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && y is not YieldInstruction)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = y;
                c.readyFrame = Time.frameCount + (y is WaitForEndOfFrame && !inEndOfFrame ? 0 : 1);
                c.readyFixed = fixedSteps + (inFixedStep ? 0 : 1);
                if (y is WaitForSeconds w) c.until = Time.t + w.seconds;
                return;
            }
        }
    }
}
