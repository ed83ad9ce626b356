// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent / UnityEvent<T0>. As in Unity, the
// listeners a scene wires in (persistent: UnityEditor.Events.UnityEventTools below) are copied by Instantiate and
// pointed at the copies; those added at run time (AddListener) are not.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        List<Delegate> persistentCalls = new List<Delegate>();
        readonly List<Delegate> calls = new List<Delegate>(); // readonly: not copied by Instantiate

        internal void AddPersistent(Delegate call) => persistentCalls.Add(call);
        protected void Add(Delegate call) => calls.Add(call);
        protected void Remove(Delegate call) => calls.RemoveAll(c => c.Equals(call));
        public void RemoveAllListeners() => calls.Clear();
        // the listeners, persistent ones first (a UnityEvent<T0> may also have no-argument ones: UnityAction)
        protected Delegate[] Calls() => persistentCalls.Concat(calls).ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke()
        {
            foreach (UnityAction call in Calls()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Calls())
                if (call is UnityAction<T0> action) action(arg0); else ((UnityAction)call)();
        }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    // How a scene builder wires a listener in as Unity's editor does (call: a method of a component).
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) => unityEvent.AddPersistent(call);
        public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call) => unityEvent.AddPersistent(call);
    }
}
