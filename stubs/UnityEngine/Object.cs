// Stand-in for UnityEngine.Object: engine objects, their destruction, cloning and the lookups over live objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool isDestroyed;
        private string objectName;

        public virtual string name { get => objectName; set => objectName = value; }

        /// <summary>
        /// Two live objects can share a RuntimeHelpers hash code, while Unity gives each object its
        /// own id.
        /// </summary>
        public int GetInstanceID() => RuntimeHelpers.GetHashCode(this);

        /// <summary>
        /// Gives the name alone; Unity's ToString adds the type in parentheses.
        /// </summary>
        public override string ToString() => name;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.isDestroyed;

        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Any object's root is marked here; Unity acts only on a root object and warns for
            // others.
            if (go != null)
                go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            // Only components are searched, so asking for GameObject or ScriptableObject finds
            // nothing here, while Unity returns loaded objects of those types too.
            return Engine.LiveObjects().Where(go => includeInactive ? !go.isAsset && !go.transform.root.gameObject.isAsset : go.activeInHierarchy)
                .SelectMany(go => go.components).OfType<T>().Where(c => c).ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Instantiate(original, position, rotation, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Clone(original, parent, t => { t.position = position; t.rotation = rotation; });
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, null);

        private static T Clone<T>(T original, Transform parent, Action<Transform> place) where T : Object
        {
            if (original is ScriptableObject)
                return (T)original.MemberwiseClone();
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyHierarchy(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Value is Component component && !(component is Transform))
                    RemapFields(component, map);
            if (parent != null)
                copy.transform.SetParent(parent, false);
            place?.Invoke(copy.transform);
            foreach (var go in copy.Hierarchy())
                Engine.Register(go);
            copy.ActivateIfNeeded();
            return (T)map[original];
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.activeSelf, source.transform is RectTransform);
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            source.transform.CopyTo(copy.transform);
            map[source.transform] = copy.transform;
            foreach (var component in source.components)
            {
                if (component is Transform)
                    continue;
                var clone = component.GetType().Assembly == typeof(Object).Assembly ? (Component)component.MemberwiseClone() : NewWithSerializedFields(component);
                clone.Reset(copy);
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (Transform child in source.transform)
                CopyHierarchy(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        // A game component is copied as Unity does: a new instance, then its serialized fields.
        private static Component NewWithSerializedFields(Component original)
        {
            var clone = (Component)Activator.CreateInstance(original.GetType());
            foreach (var field in SerializedFields(original))
                field.SetValue(clone, field.GetValue(original));
            return clone;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Component component)
        {
            bool own = component.GetType().Assembly != typeof(Object).Assembly;
            for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!own || ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute))))
                        yield return field;
        }

        private static void RemapFields(Component component, Dictionary<Object, Object> map)
        {
            foreach (var field in SerializedFields(component))
                field.SetValue(component, CopyValue(field.GetValue(component), map));
        }

        // Copies a field's value as Unity's serialization does: references inside the copied hierarchy point at the copies; lists, arrays and serializable objects are copied.
        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array array:
                    var arrayCopy = (Array)array.Clone();
                    for (int i = 0; i < arrayCopy.Length; i++)
                        arrayCopy.SetValue(CopyValue(arrayCopy.GetValue(i), map), i);
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                        listCopy.Add(CopyValue(item, map));
                    return listCopy;
                case null:
                    return null;
            }
            var type = value.GetType();
            if (type.IsValueType || !type.IsDefined(typeof(SerializableAttribute), false) || type.Namespace?.StartsWith("System") == true)
                return value;
            var copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(copy, CopyValue(field.GetValue(copy), map));
            return copy;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }
}
