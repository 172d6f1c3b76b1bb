// Stand-in for UnityEngine's Animator, Animation, AudioSource, Cursor and RectTransformUtility: they keep what they are told; an Animator plays the clips the host gives it and sends their end events; a played Animation clip runs for its length as time passes.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        private Dictionary<int, bool> parameters;

        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }

        public static int StringToHash(string name)
        {
            // Names hash by a 17-and-31 polynomial over their characters, not Unity's function, so
            // ids taken from Unity won't match these.
            int hash = 17;
            foreach (char c in name)
                hash = unchecked(hash * 31 + c);
            return hash;
        }

        private Dictionary<int, (float length, string endEvent)> clips;
        private (float left, string endEvent)? playing;

        // The host's part of an animator controller: the clip that a trigger, or a bool turned on, plays, and the animation event at its end.
        public void AddClip(string parameter, float length, string endEvent) => (clips ??= new Dictionary<int, (float, string)>())[StringToHash(parameter)] = (length, endEvent);

        private void Play(int id)
        {
            if (clips != null && clips.TryGetValue(id, out var clip))
                playing = (clip.length, clip.endEvent);
        }

        internal void Advance(float deltaTime)
        {
            if (playing == null || !isActiveAndEnabled)
                return;
            var left = playing.Value.left - deltaTime * speed;
            if (left > 0f)
            {
                playing = (left, playing.Value.endEvent);
                return;
            }
            var endEvent = playing.Value.endEvent;
            playing = null;
            gameObject.SendMessage(endEvent);
        }

        public void SetBool(string name, bool value)
        {
            (parameters ??= new Dictionary<int, bool>())[StringToHash(name)] = value;
            if (value)
                Play(StringToHash(name));
        }

        public bool GetBool(string name) => parameters != null && parameters.TryGetValue(StringToHash(name), out var value) && value;

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id)
        {
            (parameters ??= new Dictionary<int, bool>())[id] = true;
            Play(id);
        }

        /// <summary>
        /// Does nothing here, keeping the parameters and any playing clip, while Unity's Rebind
        /// resets the animator's state.
        /// </summary>
        public void Rebind() { }
    }

    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        private Dictionary<string, AnimationClip> clips;
        private float endTime;

        public bool isPlaying => isActiveAndEnabled && Time.time < endTime;

        public void AddClip(AnimationClip clip, string newName) => (clips ??= new Dictionary<string, AnimationClip>())[newName] = clip;

        public AnimationClip GetClip(string name) => clips != null && clips.TryGetValue(name, out var clip) ? clip : null;

        public bool Play(string animation)
        {
            var clip = GetClip(animation);
            if (clip == null)
                return false;
            endTime = Time.time + clip.length;
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            var local = rect.InverseTransformPoint(screenPoint);
            var area = rect.rect;
            return local.x >= area.x && local.x <= area.x + area.width && local.y >= area.y && local.y <= area.y + area.height;
        }
    }
}
