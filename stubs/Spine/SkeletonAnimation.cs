// Stand-in for spine-unity (namespace Spine.Unity): SkeletonAnimation advances its AnimationState each frame and gives its MeshRenderer the skeleton's box; SkeletonDataAsset reads placeholder skeleton data (box, animations, durations, events) from JSON.
using System;
using System.Text.Json;
using UnityEngine;

namespace Spine.Unity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : Attribute
    {
        public SpineAnimation(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false) { }
    }

    public class SkeletonDataAsset : ScriptableObject
    {
        public TextAsset skeletonJSON;
        private SkeletonData skeletonData;

        public static SkeletonDataAsset FromJson(string json)
        {
            var asset = CreateInstance<SkeletonDataAsset>();
            asset.skeletonJSON = new TextAsset(json);
            return asset;
        }

        /// <summary>
        /// Reads a reduced format and ignores quiet: animations is an array of name, duration (1 if
        /// missing) and events, whereas Spine's JSON keys animations by name and takes durations
        /// from their timelines.
        /// </summary>
        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (skeletonData != null)
                return skeletonData;
            skeletonData = new SkeletonData();
            using var document = JsonDocument.Parse(skeletonJSON.text);
            if (document.RootElement.TryGetProperty("skeleton", out var box))
            {
                skeletonData.X = box.GetProperty("x").GetSingle();
                skeletonData.Y = box.GetProperty("y").GetSingle();
                skeletonData.Width = box.GetProperty("width").GetSingle();
                skeletonData.Height = box.GetProperty("height").GetSingle();
            }
            foreach (var item in document.RootElement.GetProperty("animations").EnumerateArray())
            {
                var animation = new Animation(item.GetProperty("name").GetString(), item.TryGetProperty("duration", out var duration) ? duration.GetSingle() : 1f);
                if (item.TryGetProperty("events", out var events))
                    foreach (var key in events.EnumerateArray())
                    {
                        var name = key.GetProperty("name").GetString();
                        var data = new EventData(name)
                        {
                            Int = key.TryGetProperty("int", out var i) ? i.GetInt32() : 0,
                            Float = key.TryGetProperty("float", out var f) ? f.GetSingle() : 0f,
                            String = key.TryGetProperty("string", out var s) ? s.GetString() : name
                        };
                        var time = key.TryGetProperty("time", out var t) ? t.GetSingle() : 0f;
                        animation.events.Add(new Event(time, data) { Int = data.Int, Float = data.Float, String = data.String });
                    }
                animation.events.Sort((a, b) => a.Time.CompareTo(b.Time));
                skeletonData.Animations.Add(animation);
            }
            return skeletonData;
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        [SerializeField] protected string _animationName;
        public bool loop;
        public float timeScale = 1f;
        private AnimationState state;

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return state;
            }
        }

        public string AnimationName
        {
            get => state?.GetCurrent(0)?.Animation.Name ?? _animationName;
            set
            {
                _animationName = value;
                state?.SetAnimation(0, value, loop);
            }
        }

        public void Initialize(bool overwrite)
        {
            if (state != null && !overwrite)
                return;
            var data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new SkeletonData();
            state = new AnimationState(new AnimationStateData(data));
            // The renderer's bounds are set once from the skeleton box, where spine-unity builds a
            // mesh each frame whose bounds follow the posed skeleton.
            GetComponent<MeshRenderer>().localBounds = new Bounds(new Vector3(data.X + data.Width / 2f, data.Y + data.Height / 2f), new Vector3(data.Width, data.Height));
            if (!string.IsNullOrEmpty(_animationName))
                state.SetAnimation(0, _animationName, loop);
        }

        private void Awake() => Initialize(false);

        private void Update() => AnimationState.Update(Time.deltaTime * timeScale);
    }
}
