// Stand-in for Unity's Animator: a state machine kept as plain state, nothing is animated.
// A scene builder gives it its controller through these stand-in methods (they are not Unity's API):
//   defaultState = "idle";                               // the state entered on enable and on Rebind
//   AddTransition("idle", "close", "closeScene", true);  // from a state (null: any other state) to another, when the
//                                                        // bool parameter has that value (null: no condition), and
//                                                        // (exitTime >= 0) once the state has played that many seconds
//   AddStateEvent("close", 1.5f, "onNewWorldStart");     // an animation event: that many seconds after the state
//                                                        // starts, the method (no argument) is called by name on
//                                                        // every MonoBehaviour of the Animator's GameObject that has it
// It advances in its Update by Time.deltaTime (unscaled with AnimatorUpdateMode.UnscaledTime) times speed.
// currentState and stateTime tell the state it is in.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public class Animator : Behaviour
    {
        [Serializable] class Transition { public string from, to, param; public bool value; public float exitTime; }
        [Serializable] class StateEvent { public string state, method; public float time; }

        List<Transition> transitions = new List<Transition>();
        List<StateEvent> events = new List<StateEvent>();
        Dictionary<string, bool> bools; // not copied by Instantiate

        public string defaultState;
        public float speed { get; set; } = 1;
        public AnimatorUpdateMode updateMode { get; set; }
        public string currentState { get; private set; }
        public float stateTime { get; private set; }

        public void AddTransition(string from, string to, string boolParam = null, bool value = true, float exitTime = -1)
            => transitions.Add(new Transition { from = from, to = to, param = boolParam, value = value, exitTime = exitTime });

        public void AddStateEvent(string state, float time, string method)
            => events.Add(new StateEvent { state = state, time = time, method = method });

        public void SetBool(string name, bool value) => (bools ??= new Dictionary<string, bool>())[name] = value;

        public bool GetBool(string name) => bools != null && bools.TryGetValue(name, out bool v) && v;

        public void Play(string stateName, int layer = -1, float normalizedTime = 0)
        {
            currentState = stateName;
            stateTime = 0;
            Raise(-1, 0);
        }

        public void Rebind()
        {
            bools = null;
            Play(defaultState);
        }

        void OnEnable() => Rebind();

        void Update()
        {
            float before = stateTime;
            stateTime += (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
            string state = currentState;
            Raise(before, stateTime);
            if (state != currentState) return;
            foreach (Transition t in transitions)
            {
                if ((t.from == null ? t.to == currentState : t.from != currentState)
                    || (t.param != null && GetBool(t.param) != t.value)
                    || (t.exitTime >= 0 && stateTime < t.exitTime)) continue;
                Play(t.to);
                return;
            }
        }

        // raises the events of the current state whose time lies in (after, upTo]; at the start: those at time 0
        void Raise(float after, float upTo)
        {
            string state = currentState;
            foreach (StateEvent e in events.ToArray())
            {
                if (e.state != state || e.time <= after || e.time > upTo) continue;
                foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
                    for (Type t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        MethodInfo m = t.GetMethod(e.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                        if (m == null) continue;
                        try { m.Invoke(b, null); }
                        catch (TargetInvocationException x) { Debug.Uncaught(x.InnerException); }
                        break;
                    }
                if (state != currentState) return;
            }
        }
    }
}
