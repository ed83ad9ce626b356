// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent / UnityEvent<T0>. As in Unity, the
// listeners added at run time (AddListener) are not copied by Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        readonly List<Delegate> calls = new List<Delegate>(); // readonly: not copied by Instantiate

        protected void Add(Delegate call) => calls.Add(call);
        protected void Remove(Delegate call) => calls.RemoveAll(c => c.Equals(call));
        public void RemoveAllListeners() => calls.Clear();
        // the listeners (a UnityEvent<T0> may also have no-argument ones: UnityAction)
        protected Delegate[] Calls() => calls.ToArray();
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
