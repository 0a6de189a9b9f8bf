// Stand-in for the engine's event types (UnityEngine.Events): listeners added in code, invoked in order.
// Inspector (persistent) calls are not modelled; runtime listeners are not serialized, so clones start without them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        private List<Delegate> m_Calls;
        internal void Add(Delegate call) => Calls.Add(call);
        internal void Remove(Delegate call) => Calls.RemoveAll(c => c.Equals(call));
        internal Delegate[] Snapshot() => Calls.ToArray();
        private List<Delegate> Calls => m_Calls ??= new List<Delegate>();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (UnityAction call in Snapshot()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Snapshot()) call(arg0); }
    }
}
