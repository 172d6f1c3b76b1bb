// Stand-in for UnityEngine.Playables' PlayableDirector: a timeline of a set duration that plays as time passes and raises stopped at its end.
using System;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public class PlayableDirector : MonoBehaviour
    {
        public double time { get; set; }
        public double duration { get; set; }
        public PlayState state { get; private set; }

        public event Action<PlayableDirector> stopped;

        public void Play() => state = PlayState.Playing;

        public void Stop()
        {
            state = PlayState.Paused;
            time = 0;
            stopped?.Invoke(this);
        }

        private void Update()
        {
            if (state != PlayState.Playing)
                return;
            time += Time.deltaTime;
            if (time >= duration)
                Stop();
        }
    }
}
