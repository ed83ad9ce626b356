// Stand-in for Unity's coroutine types: Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, WaitUntil, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new();
        internal bool done;
        object waitFor;
        int waitFrame;
        double until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Wait(object instruction)
        {
            waitFor = instruction;
            waitFrame = Time.frameCount;
            until = instruction is WaitForSeconds w ? Time.timeD + w.seconds : 0;
        }

        // Whether the wait is over in this phase of the frame (after Update, or at its end).
        internal bool Ready(bool endOfFrame)
        {
            if (!owner || !owner.gameObject.activeInHierarchy) { done = true; return false; }
            if (waitFor is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= waitFrame) return false;
            return waitFor switch
            {
                WaitForSeconds => Time.timeD >= until,
                Coroutine c => c.done,
                AsyncOperation op => op.isDone,
                _ => true,
            };
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
        public override bool keepWaiting => !predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
