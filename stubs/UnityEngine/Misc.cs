// Stand-in for UnityEngine's Animator, Animation, AudioSource, Cursor and RectTransformUtility: they keep what they are told; a played Animation clip runs for its length as time passes.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        private Dictionary<int, bool> parameters;

        public float speed { get; set; } = 1f;

        public static int StringToHash(string name)
        {
            int hash = 17;
            foreach (char c in name)
                hash = unchecked(hash * 31 + c);
            return hash;
        }

        public void SetBool(string name, bool value) => (parameters ??= new Dictionary<int, bool>())[StringToHash(name)] = value;

        public bool GetBool(string name) => parameters != null && parameters.TryGetValue(StringToHash(name), out var value) && value;

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id) => (parameters ??= new Dictionary<int, bool>())[id] = true;

        public void Rebind() { }
    }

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
