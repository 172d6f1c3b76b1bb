// Stand-in for UnityEngine.GameObject: a named, tagged object in the scene with its components, activation and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad;
        internal bool isAsset;
        private bool active = true;

        public string tag = "Untagged";
        public int layer;

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        /// <summary>
        /// In this stub, every object not marked DontDestroyOnLoad reports the active scene. Unity
        /// reports the scene the object was loaded into or created in.
        /// </summary>
        public Scene scene => new Scene(dontDestroyOnLoad ? "DontDestroyOnLoad" : SceneManager.GetActiveScene().name);

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true, false) { Engine.Register(this); }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components)
                AddComponent(type);
        }

        internal GameObject(string name, bool active, bool rect)
        {
            this.name = name;
            this.active = active;
            transform = rect ? new RectTransform() : new Transform();
            transform.Reset(this);
            components.Add(transform);
        }

        public bool activeSelf => active;

        public bool activeInHierarchy => !isDestroyed && active && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            var before = Hierarchy().ToDictionary(go => go, go => go.activeInHierarchy);
            active = value;
            foreach (var pair in before)
                if (pair.Key.activeInHierarchy != pair.Value)
                    pair.Key.OnActiveChanged(!pair.Value);
        }

        internal void SetActiveSilently(bool value) => active = value;

        internal void ActivateIfNeeded()
        {
            foreach (var go in Hierarchy().ToList())
                if (go.activeInHierarchy)
                    go.OnActiveChanged(true);
        }

        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return this;
            foreach (Transform child in transform)
                foreach (var go in child.gameObject.Hierarchy())
                    yield return go;
        }

        internal void OnActiveChanged(bool nowActive)
        {
            foreach (var behaviour in components.OfType<Behaviour>().ToList())
            {
                if (nowActive)
                    behaviour.OnBecameActive();
                else
                    behaviour.OnBecameInactive();
            }
        }

        public bool CompareTag(string value) => tag == value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform))
                {
                    var rect = new RectTransform();
                    rect.Reset(this);
                    transform.CopyTo(rect);
                    rect.SetParent(transform.parent, false);
                    foreach (Transform child in transform)
                        child.SetParent(rect, false);
                    transform.SetParent(null, false);
                    components[components.IndexOf(transform)] = rect;
                    transform = rect;
                }
                return transform;
            }
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.m_Type0) == null)
                    AddComponent(required.m_Type0);
            var component = (Component)Activator.CreateInstance(type);
            component.Reset(this);
            components.Add(component);
            if (component is Behaviour behaviour && activeInHierarchy)
                behaviour.OnBecameActive();
            return component;
        }

        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;

        public T GetComponent<T>() => components.Where(c => !c.isDestroyed).OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.isDestroyed && type.IsInstanceOfType(c));

        public T[] GetComponents<T>() => components.Where(c => !c.isDestroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Hierarchy().Where(go => includeInactive || go.activeInHierarchy).SelectMany(go => go.GetComponents<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        /// <summary>
        /// This stub ignores options. Unity, with the default RequireReceiver, logs an error when
        /// no component on the object has the method.
        /// </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
                Engine.Call(behaviour, methodName, value == null ? Array.Empty<object>() : new[] { value });
        }

        /// <summary>
        /// This stub compares the whole name exactly. Unity's Find also accepts a path such as
        /// "Parent/Child" and follows it down the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.LiveObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        /// <summary>
        /// This stub gives an empty array for a tag that is not defined. Unity throws a
        /// UnityException for a tag that is missing from the Tag Manager.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.LiveObjects().Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
