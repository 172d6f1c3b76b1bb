// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: life cycle, coroutines and Invoke, run by the Engine's frame loop.
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        public string tag { get => owner.tag; set => owner.tag = value; }
        public override string name { get => owner?.name; set => owner.name = value; }

        internal virtual void Reset(GameObject go) => owner = go;

        public bool CompareTag(string value) => owner.CompareTag(value);

        public T GetComponent<T>() => owner.GetComponent<T>();

        public Component GetComponent(Type type) => owner.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => (component = owner.GetComponent<T>()) != null;

        public T[] GetComponents<T>() => owner.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
            => owner.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        private bool enabledSelf = true;
        internal bool awoken;
        internal bool enabledCalled;
        internal bool started;

        public bool enabled
        {
            get => enabledSelf;
            set
            {
                if (enabledSelf == value)
                    return;
                enabledSelf = value;
                if (awoken && gameObject.activeInHierarchy)
                    SetEnabledState(value);
            }
        }

        public bool isActiveAndEnabled => enabledSelf && gameObject != null && gameObject.activeInHierarchy;

        internal override void Reset(GameObject go)
        {
            base.Reset(go);
            awoken = enabledCalled = started = false;
        }

        internal void OnBecameActive()
        {
            if (!awoken)
            {
                awoken = true;
                Engine.Call(this, "Awake");
                Engine.Call(this, "OnApplicationPause", false); // as Unity does, once after Awake
            }
            if (enabledSelf && !isDestroyed)
                SetEnabledState(true);
        }

        internal void OnBecameInactive()
        {
            if (enabledCalled)
                SetEnabledState(false);
            (this as MonoBehaviour)?.StopAllCoroutines();
        }

        private void SetEnabledState(bool value)
        {
            if (enabledCalled == value)
                return;
            enabledCalled = value;
            Engine.Call(this, value ? "OnEnable" : "OnDisable");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Engine.Call(this, methodName));

        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(c => c == routine);

        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(c => c.owner == this && c.routine == routine);

        public void StopAllCoroutines() => Engine.StopCoroutines(c => c.owner == (object)this);

        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.Invoke(this, methodName, time, repeatRate);

        public void CancelInvoke() => Engine.CancelInvoke(this, null);

        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);

        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
    }
}
