using System.Reflection;
using UnityEngine;

namespace Example
{
    // The host's part of the Unity player: builds each scene's objects in code, as a scene file would.
    public static class Scenes
    {
        // The first scene: the managers that live through the whole game.
        public static void BuildFirstScene()
        {
            Create<Belbelia.PlayerPrefs>("PlayerPrefs");
        }

        // Makes an inactive object, lets the caller set its serialized fields, then activates it, as a scene load does.
        public static T Create<T>(string name, System.Action<T> setUp = null, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent != null)
                go.transform.SetParent(parent, false);
            var component = go.AddComponent<T>();
            setUp?.Invoke(component);
            go.SetActive(true);
            return component;
        }

        // Sets a serialized field, as the inspector does.
        public static void Set(object target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    info.SetValue(target, value);
                    return;
                }
            }
            throw new System.MissingFieldException(target.GetType().Name, field);
        }
    }
}
