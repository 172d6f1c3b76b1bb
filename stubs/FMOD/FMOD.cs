// Stand-in for the FMOD Studio API (FMOD, FMOD.Studio): event instances, buses and global parameters keep their state; an event with a length ends; nothing is heard.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE }

    public struct VECTOR { public float x, y, z; }

    public struct ATTRIBUTES_3D { public VECTOR position, velocity, forward, up; }
}

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }

    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public struct PARAMETER_ID { public uint data1, data2; }

    public struct PARAMETER_DESCRIPTION { public string name; public PARAMETER_ID id; }

    public struct EventDescription
    {
        private static readonly List<string> parameterNames = new List<string>();
        // The length in milliseconds of each event, as its bank gives it (the host sets them); an event without one plays until stopped.
        public static readonly Dictionary<string, int> Lengths = new Dictionary<string, int>();
        internal string path;

        internal static string ParameterName(PARAMETER_ID id) => parameterNames[(int)id.data1];

        public RESULT getPath(out string path)
        {
            path = this.path;
            return RESULT.OK;
        }

        public RESULT getParameterDescriptionByName(string name, out PARAMETER_DESCRIPTION parameter)
        {
            if (!parameterNames.Contains(name)) parameterNames.Add(name);
            parameter = new PARAMETER_DESCRIPTION { name = name, id = new PARAMETER_ID { data1 = (uint)parameterNames.IndexOf(name) } };
            return RESULT.OK;
        }
    }

    public struct EventInstance
    {
        private sealed class State
        {
            public string path;
            public PLAYBACK_STATE playback = PLAYBACK_STATE.STOPPED;
            public bool paused;
            public float volume = 1f, pitch = 1f, since;
            public int position;
            public ATTRIBUTES_3D attributes;
            public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
            public int Position => position + (playback == PLAYBACK_STATE.PLAYING && !paused ? (int)((Time.unscaledTime - since) * 1000f) : 0);
            public bool Ended => playback == PLAYBACK_STATE.PLAYING && path != null && EventDescription.Lengths.TryGetValue(path, out var length) && Position >= length;
        }

        private State state;

        internal static EventInstance Create(string path) => new EventInstance { state = new State { path = path } };

        private RESULT Result => state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;

        private RESULT Do(Action<State> action)
        {
            if (state != null) action(state);
            return Result;
        }

        public bool isValid() => state != null;

        public RESULT getDescription(out EventDescription description)
        {
            description = new EventDescription { path = state?.path };
            return Result;
        }

        public RESULT start() => Do(s =>
        {
            if (s.playback == PLAYBACK_STATE.PLAYING) s.position = 0;
            s.playback = PLAYBACK_STATE.PLAYING;
            s.since = Time.unscaledTime;
        });

        /// <summary>
        /// The mode is ignored: ALLOWFADEOUT stops at once here, while FMOD passes through STOPPING
        /// during the fade-out.
        /// </summary>
        public RESULT stop(STOP_MODE mode) => Do(s =>
        {
            s.playback = PLAYBACK_STATE.STOPPED;
            s.position = 0;
        });

        /// <summary>
        /// Does nothing here. In FMOD, release frees the instance once it stops, after which its
        /// handle is no longer valid.
        /// </summary>
        public RESULT release() => Result;

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            if (this.state != null && this.state.Ended) stop(STOP_MODE.IMMEDIATE);
            state = this.state?.playback ?? PLAYBACK_STATE.STOPPED;
            return Result;
        }

        public RESULT setPaused(bool paused) => Do(s =>
        {
            s.position = s.Position;
            s.since = Time.unscaledTime;
            s.paused = paused;
        });

        public RESULT getPaused(out bool paused)
        {
            paused = state?.paused ?? false;
            return Result;
        }

        public RESULT setTimelinePosition(int position) => Do(s =>
        {
            s.position = position;
            s.since = Time.unscaledTime;
        });

        public RESULT getTimelinePosition(out int position)
        {
            position = state?.Position ?? 0;
            return Result;
        }

        public RESULT setVolume(float volume) => Do(s => s.volume = volume);

        public RESULT getVolume(out float volume)
        {
            volume = state?.volume ?? 0f;
            return Result;
        }

        public RESULT setPitch(float pitch) => Do(s => s.pitch = pitch);

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false) => Do(s => s.parameters[name] = value);

        public RESULT setParameterByID(PARAMETER_ID id, float value, bool ignoreseekspeed = false) => setParameterByName(EventDescription.ParameterName(id), value);

        /// <summary>
        /// An unknown name gives 0 and OK here, while FMOD returns an error for a parameter the
        /// event does not have.
        /// </summary>
        public RESULT getParameterByName(string name, out float value)
        {
            value = 0f;
            state?.parameters.TryGetValue(name, out value);
            return Result;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes) => Do(s => s.attributes = attributes);
    }

    public struct Bus
    {
        private sealed class State { public float volume = 1f; public bool paused; }

        private State state;

        internal static Bus Create() => new Bus { state = new State() };

        /// <summary>
        /// A default Bus has no state, so these methods throw here. FMOD returns ERR_INVALID_HANDLE
        /// instead.
        /// </summary>
        public RESULT setVolume(float volume)
        {
            state.volume = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            volume = state.volume;
            return RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            state.paused = paused;
            return RESULT.OK;
        }

        public RESULT getPaused(out bool paused)
        {
            paused = state.paused;
            return RESULT.OK;
        }
    }

    public struct System
    {
        private Dictionary<string, float> parameters;

        internal static System Create() => new System { parameters = new Dictionary<string, float>() };

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            parameters[name] = value;
            return RESULT.OK;
        }

        public RESULT getParameterByName(string name, out float value)
        {
            parameters.TryGetValue(name, out value);
            return RESULT.OK;
        }
    }
}
