// Stands in for UnityEngine.MonoBehaviour: coroutines and Invoke; its messages are called by Lifecycle and EngineLoop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, isOn, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine); }
        public void StopCoroutine(IEnumerator routine) { Coroutine.Stop(this, c => c.root == routine); }
        public void StopCoroutine(Coroutine routine) { Coroutine.Stop(this, c => c == routine); }
        public void StopAllCoroutines() { Coroutine.Stop(this, c => true); }

        /// <summary>
        /// A name with no matching method does nothing when the time comes, because Lifecycle.Call
        /// returns null for it; Unity logs an error saying the method couldn't be called.
        /// </summary>
        public void Invoke(string methodName, float time) { Invocation.Add(this, methodName, time, 0); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Invocation.Add(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Invocation.Cancel(this, null); }
        public void CancelInvoke(string methodName) { Invocation.Cancel(this, methodName); }
        public bool IsInvoking(string methodName) { return Invocation.Pending(this, methodName); }
    }

    class Invocation
    {
        MonoBehaviour owner;
        string method;
        float time, repeat;
        bool cancelled;
        static readonly List<Invocation> all = new List<Invocation>();

        internal static void Add(MonoBehaviour owner, string method, float delay, float repeat)
        {
            all.Add(new Invocation { owner = owner, method = method, time = Time.time + delay, repeat = repeat });
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (Invocation i in all)
                if (i.owner == (object)owner && (method == null || i.method == method)) i.cancelled = true;
        }

        internal static bool Pending(MonoBehaviour owner, string method)
        {
            return all.Exists(i => !i.cancelled && i.owner == (object)owner && i.method == method);
        }

        internal static void Run()
        {
            foreach (Invocation i in all.ToArray())
            {
                if (i.cancelled || Time.time < i.time) continue;
                if (!i.owner) { i.cancelled = true; continue; }
                if (i.repeat > 0) i.time += i.repeat; else i.cancelled = true;
                Lifecycle.Call(i.owner, i.method);
            }
            all.RemoveAll(i => i.cancelled);
        }

        internal static void Clear() { all.Clear(); }
    }
}
