// Stand-in for UnityEngine.Video's VideoPlayer: plays a clip or a url for its length as time passes (a url's length comes from VideoPlayer.UrlLengths by file name, else one second) and raises loopPointReached at the end.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }

    public sealed class VideoClip : Object
    {
        public double length { get; set; }
    }

    public class VideoPlayer : MonoBehaviour
    {
        public static readonly Dictionary<string, double> UrlLengths = new Dictionary<string, double>();

        public delegate void EventHandler(VideoPlayer source);

        private bool preparing;

        public VideoSource source { get; set; }
        public string url { get; set; }
        public VideoClip clip { get; set; }
        public bool isLooping { get; set; }
        public bool isPlaying { get; private set; }
        public bool isPrepared { get; private set; }
        public double time { get; set; }

        public double length => source == VideoSource.VideoClip && clip != null ? clip.length
            : UrlLengths.TryGetValue(Path.GetFileName(url ?? ""), out var seconds) ? seconds : 1.0;

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        public void Prepare() => preparing = true;

        /// <summary>
        /// The player becomes prepared at once and raises no prepareCompleted, unlike Unity, which
        /// first prepares an unprepared player asynchronously.
        /// </summary>
        public void Play() => isPlaying = isPrepared = true;

        public void Pause() => isPlaying = false;

        public void Stop()
        {
            isPlaying = isPrepared = false;
            time = 0;
        }

        private void Update()
        {
            if (preparing)
            {
                preparing = false;
                isPrepared = true;
                prepareCompleted?.Invoke(this);
            }
            if (!isPlaying)
                return;
            time += Time.deltaTime;
            if (time < length)
                return;
            if (isLooping)
                time -= length;
            else
                isPlaying = false;
            loopPointReached?.Invoke(this);
        }
    }
}
