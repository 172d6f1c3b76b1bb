// Stand-in for the Spine runtime (namespace Spine): SkeletonData holds the setup pose's box and the placeholder animations; AnimationState plays their tracks (duration, named events) as time passes and raises Start, Event, Complete and End.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class SkeletonData
    {
        public List<Animation> Animations { get; } = new List<Animation>();
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        public Animation FindAnimation(string animationName) => Animations.Find(a => a.Name == animationName);
    }

    public class Animation
    {
        internal readonly List<Event> events = new List<Event>();
        public string Name { get; }
        public float Duration { get; set; }

        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }
    }

    public class EventData
    {
        public string Name { get; }
        public int Int { get; set; }
        public float Float { get; set; }
        public string String { get; set; }

        public EventData(string name) => Name = name;
    }

    public class Event
    {
        public EventData Data { get; }
        public float Time { get; }
        public int Int { get; set; }
        public float Float { get; set; }
        public string String { get; set; }

        public Event(float time, EventData data)
        {
            Time = time;
            Data = data;
        }
    }

    public class AnimationStateData
    {
        public SkeletonData SkeletonData { get; }

        public AnimationStateData(SkeletonData skeletonData) => SkeletonData = skeletonData;
    }

    public class TrackEntry
    {
        internal TrackEntry next;
        internal float delay, trackLast = -1f;
        public int TrackIndex { get; internal set; }
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public float TimeScale { get; set; } = 1f;
        public float TrackTime { get; set; }
        public float AnimationEnd => Animation.Duration;
        public float AnimationTime => Loop ? (AnimationEnd == 0 ? 0 : TrackTime % AnimationEnd) : Math.Min(TrackTime, AnimationEnd);
        public bool IsComplete => TrackTime >= AnimationEnd;

        public event AnimationState.TrackEntryDelegate Start, End, Complete;
        public event AnimationState.TrackEntryEventDelegate Event;

        internal void OnStart() => Start?.Invoke(this);
        internal void OnEnd() => End?.Invoke(this);
        internal void OnComplete() => Complete?.Invoke(this);
        internal void OnEvent(Event e) => Event?.Invoke(this, e);
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        public event TrackEntryDelegate Start, End, Complete;
        public event TrackEntryEventDelegate Event;

        private readonly List<TrackEntry> tracks = new List<TrackEntry>();
        private readonly List<Action> queue = new List<Action>();
        private bool draining;
        public AnimationStateData Data { get; }
        public float TimeScale { get; set; } = 1f;

        public AnimationState(AnimationStateData data) => Data = data;

        public TrackEntry GetCurrent(int trackIndex) => trackIndex < tracks.Count ? tracks[trackIndex] : null;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = NewEntry(trackIndex, animationName, loop);
            SetCurrent(trackIndex, entry);
            Drain();
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var entry = NewEntry(trackIndex, animationName, loop);
            var last = GetCurrent(trackIndex);
            if (last == null)
            {
                SetCurrent(trackIndex, entry);
                Drain();
            }
            else
            {
                while (last.next != null)
                    last = last.next;
                last.next = entry;
                // No mix duration is subtracted from this delay, as Spine does, since this stub
                // does no mixing.
                if (delay <= 0)
                {
                    var duration = last.AnimationEnd;
                    if (duration == 0)
                        delay = last.TrackTime;
                    else
                        delay += last.Loop ? duration * (1 + (int)(last.TrackTime / duration)) : Math.Max(duration, last.TrackTime);
                }
            }
            entry.delay = delay;
            return entry;
        }

        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                var current = tracks[i];
                if (current == null)
                    continue;
                var currentDelta = delta * current.TimeScale;
                if (current.delay > 0)
                {
                    current.delay -= currentDelta;
                    if (current.delay > 0)
                        continue;
                    currentDelta = -current.delay;
                    current.delay = 0;
                }
                var next = current.next;
                // The next entry replaces the current one at once, with none of the crossfade
                // Spine runs over the mix duration.
                if (next != null && current.trackLast - next.delay >= 0)
                {
                    next.TrackTime += current.TimeScale == 0 ? 0 : ((current.trackLast - next.delay) / current.TimeScale + delta) * next.TimeScale;
                    next.delay = 0;
                    SetCurrent(i, next);
                    current = next;
                }
                else
                    current.TrackTime += currentDelta;
                Apply(current);
            }
            Drain();
        }

        private TrackEntry NewEntry(int trackIndex, string animationName, bool loop)
        {
            // An unknown name gives a one-second animation with no events here, where Spine's
            // SetAnimation and AddAnimation throw an ArgumentException.
            var animation = Data.SkeletonData.FindAnimation(animationName) ?? new Animation(animationName, 1f);
            return new TrackEntry { TrackIndex = trackIndex, Animation = animation, Loop = loop };
        }

        private void SetCurrent(int index, TrackEntry entry)
        {
            while (tracks.Count <= index)
                tracks.Add(null);
            var from = tracks[index];
            tracks[index] = entry;
            // Only End and Start are queued; Spine also raises Interrupt for a replaced entry and
            // Dispose, which this stub lacks.
            if (from != null)
                queue.Add(() => { from.OnEnd(); End?.Invoke(from); });
            queue.Add(() => { entry.OnStart(); Start?.Invoke(entry); });
        }

        /// <summary>
        /// Only queues events and Complete and poses nothing, unlike Spine, which applies the
        /// animation's timelines to a skeleton.
        /// </summary>
        private void Apply(TrackEntry entry)
        {
            float last = entry.trackLast, now = entry.TrackTime, duration = entry.AnimationEnd;
            if (entry.Loop && duration > 0)
            {
                for (int n = (int)(Math.Max(last, 0) / duration); n * duration <= now; n++)
                {
                    foreach (var e in entry.Animation.events)
                        if (n * duration + e.Time > last && n * duration + e.Time <= now)
                            QueueEvent(entry, e);
                    if ((n + 1) * duration > last && (n + 1) * duration <= now)
                        QueueComplete(entry);
                }
            }
            else
            {
                foreach (var e in entry.Animation.events)
                    if (e.Time > last && e.Time <= Math.Min(now, duration))
                        QueueEvent(entry, e);
                if (now >= duration && last < duration)
                    QueueComplete(entry);
            }
            entry.trackLast = now;
        }

        private void QueueEvent(TrackEntry entry, Event e) => queue.Add(() => { entry.OnEvent(e); Event?.Invoke(entry, e); });

        private void QueueComplete(TrackEntry entry) => queue.Add(() => { entry.OnComplete(); Complete?.Invoke(entry); });

        private void Drain()
        {
            if (draining)
                return;
            draining = true;
            try
            {
                for (int i = 0; i < queue.Count; i++)
                    queue[i]();
            }
            finally
            {
                queue.Clear();
                draining = false;
            }
        }
    }
}
