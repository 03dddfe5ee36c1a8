// Stands in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        [NonSerialized] List<TAction> listeners = new List<TAction>();

        protected List<TAction> Listeners { get { return listeners ?? (listeners = new List<TAction>()); } }
        public void AddListener(TAction call) { Listeners.Add(call); }
        public void RemoveListener(TAction call) { Listeners.Remove(call); }
        public void RemoveAllListeners() { Listeners.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        /// <summary>
        /// Only listeners added with AddListener run here; Unity's Invoke also calls the persistent
        /// listeners set up in the inspector.
        /// </summary>
        public void Invoke() { foreach (UnityAction a in Listeners.ToArray()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (var a in Listeners.ToArray()) a(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1) { foreach (var a in Listeners.ToArray()) a(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>>
    {
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (var a in Listeners.ToArray()) a(arg0, arg1, arg2); }
    }
}
