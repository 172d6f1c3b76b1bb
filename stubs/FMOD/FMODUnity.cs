// Stand-in for the FMOD for Unity integration (FMODUnity): RuntimeManager creates and keeps event instances and buses, StudioEventEmitter plays one event.
using System;
using System.Collections.Generic;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    public struct EventReference
    {
        public string Path;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ParamRefAttribute : Attribute { }

    public static class RuntimeManager
    {
        public static readonly List<EventInstance> Instances = new List<EventInstance>();
        private static readonly Dictionary<string, Bus> buses = new Dictionary<string, Bus>();

        public static FMOD.Studio.System StudioSystem { get; } = FMOD.Studio.System.Create();

        /// <summary>
        /// Any path gives an instance here, where FMOD for Unity throws EventNotFoundException for
        /// an event it does not know.
        /// </summary>
        public static EventInstance CreateInstance(string path)
        {
            var instance = EventInstance.Create(path);
            Instances.Add(instance);
            return instance;
        }

        public static EventInstance CreateInstance(EventReference eventReference) => CreateInstance(eventReference.Path);

        public static Bus GetBus(string path)
        {
            // An unknown path makes a new bus here, where FMOD for Unity throws
            // BusNotFoundException.
            if (!buses.TryGetValue(path, out var bus)) buses[path] = bus = Bus.Create();
            return bus;
        }

        /// <summary>
        /// Sets the position once and ignores rigidBody2D, while FMOD for Unity keeps updating an
        /// attached instance every frame.
        /// </summary>
        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody2D rigidBody2D = null)
            => instance.set3DAttributes(transform.To3DAttributes());
    }

    public static class RuntimeUtils
    {
        public static VECTOR ToFMODVector(this Vector3 vec) => new VECTOR { x = vec.x, y = vec.y, z = vec.z };

        public static ATTRIBUTES_3D To3DAttributes(this Vector3 pos)
            => new ATTRIBUTES_3D { position = pos.ToFMODVector(), forward = Vector3.forward.ToFMODVector(), up = Vector3.up.ToFMODVector() };

        public static ATTRIBUTES_3D To3DAttributes(this Transform transform)
            => new ATTRIBUTES_3D { position = transform.position.ToFMODVector(), forward = transform.forward.ToFMODVector(), up = transform.up.ToFMODVector() };
    }

    public class StudioEventEmitter : MonoBehaviour
    {
        public EventReference EventReference;
        private EventInstance instance;

        public EventInstance EventInstance => instance;

        public void Play()
        {
            if (!instance.isValid()) instance = RuntimeManager.CreateInstance(EventReference);
            instance.start();
        }

        public void Stop() => instance.stop(STOP_MODE.ALLOWFADEOUT);
    }
}
