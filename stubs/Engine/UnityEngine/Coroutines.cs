// Stands in for Unity's coroutine scheduler and yield instructions (WaitForSeconds, WaitUntil, AsyncOperation...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float end = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (end < 0) end = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < end) return true;
                end = -1;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> onCompleted;
        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else onCompleted += value; }
            remove { onCompleted -= value; }
        }

        internal void Complete()
        {
            isDone = true;
            progress = 1f;
            Action<AsyncOperation> handlers = onCompleted;
            onCompleted = null;
            if (handlers != null) Lifecycle.Guard(() => handlers(this));
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object wait;
        internal int waitFrame, waitPass;
        internal float resumeTime;

        static readonly List<Coroutine> running = new List<Coroutine>();
        static int passId;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            running.Add(co);
            co.Advance();
            return co;
        }

        void Advance()
        {
            while (!done)
            {
                if (stack.Count == 0) { done = true; return; }
                IEnumerator top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (done) return;
                if (!moved) { stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                wait = y;
                waitFrame = Time.frameCount;
                waitPass = passId;
                if (y is WaitForSeconds w) resumeTime = Time.time + w.seconds;
                return;
            }
        }

        bool Ready(bool endOfFrame)
        {
            switch (wait)
            {
                case WaitForEndOfFrame _: return endOfFrame && waitPass < passId;
                case WaitForSeconds _: return !endOfFrame && Time.time >= resumeTime && waitFrame < Time.frameCount;
                case Coroutine c: return !endOfFrame && c.done;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                default: return !endOfFrame && waitFrame < Time.frameCount;
            }
        }

        internal static void Pass(bool endOfFrame)
        {
            passId++;
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.Ready(endOfFrame)) co.Advance();
            }
            running.RemoveAll(c => c.done);
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in running)
                if (co.owner == (object)owner && match(co)) co.done = true;
        }

        internal static void Clear() { running.Clear(); }
    }
}
