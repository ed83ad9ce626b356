// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour (coroutines, Invoke); the lifecycle runs in EngineLoop.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal bool awoken, started, running, inLoop;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject?.name; set => gameObject.name = value; }
        internal virtual bool IsEnabled => true;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => gameObject.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObject.GetComponentsInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        internal override bool IsEnabled => enabledFlag;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (gameObject != null && gameObject.activeInHierarchy)
                    if (value) EngineLoop.Wake(this); else EngineLoop.Sleep(this);
            }
        }

        public bool isActiveAndEnabled => enabledFlag && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
        /// <summary>
        /// Marks the routine done whichever behaviour started it, whereas Unity's StopCoroutine
        /// stops a coroutine only through the MonoBehaviour that started it.
        /// </summary>
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() => EngineLoop.StopCoroutines(this);

        public void Invoke(string methodName, float time) => EngineLoop.invokes.Add((this, methodName, Time.time + time));
        public void CancelInvoke(string methodName) => EngineLoop.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName);
    }
}
