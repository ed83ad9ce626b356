// Stand-in for the Spine runtime (spine-csharp): no rendering, but the animation state really plays: tracks advance
// with time and raise Start, Event, Complete and End. Skeleton data comes from a plain JSON file (see SkeletonData.Load).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Spine
{
    public delegate void TrackEntryDelegate(TrackEntry trackEntry);
    public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

    public class EventData
    {
        public EventData(string name) { this.name = name; }
        public string name { get; }
    }

    public class Event
    {
        public Event(float time, EventData data) { Time = time; Data = data; }
        public EventData Data { get; }
        public float Time { get; }
    }

    public class Animation
    {
        internal readonly Event[] mEvents;
        public Animation(string name, float duration, Event[] events) { Name = name; this.duration = duration; mEvents = events; }
        public string Name { get; }
        public float duration;
    }

    public class Bone
    {
        public Bone(string name) { Name = name; }
        public string Name { get; }
        public float X, Y;
        /// <summary>
        /// Reads back X and Y as they were set, with no parent bones taken in, whereas in the Spine
        /// runtime WorldX and WorldY come from the world transform the skeleton computes through
        /// the bone hierarchy.
        /// </summary>
        public float WorldX => X;
        public float WorldY => Y;
    }

    public class SkeletonData
    {
        // An animation the file does not hold still plays, for this long and with no events.
        public const float DefaultDuration = 1f;

        public List<Animation> Animations { get; } = new List<Animation>();
        internal readonly List<string> mBones = new List<string>();

        public Animation FindAnimation(string animationName) => Animations.FirstOrDefault(a => a.Name == animationName);

        // The placeholder file: { "bones": [ { "name", "x", "y" } ], "animations": { name: { "duration", "events": [ { "time", "name" } ] } } }
        public static SkeletonData Load(string path)
        {
            SkeletonData lData = new SkeletonData();
            if (!File.Exists(path)) return lData;
            JObject lRoot = JObject.Parse(File.ReadAllText(path));
            foreach (JToken lBone in (JArray)lRoot["bones"] ?? new JArray()) lData.mBones.Add((string)lBone["name"]);
            foreach (JProperty lAnim in ((JObject)lRoot["animations"] ?? new JObject()).Properties())
            {
                Event[] lEvents = ((JArray)lAnim.Value["events"] ?? new JArray())
                    .Select(e => new Event((float)e["time"], new EventData((string)e["name"]))).OrderBy(e => e.Time).ToArray();
                lData.Animations.Add(new Animation(lAnim.Name, (float?)lAnim.Value["duration"] ?? DefaultDuration, lEvents));
            }
            return lData;
        }
    }

    public class Skeleton
    {
        readonly Dictionary<string, Bone> mBones;
        public Skeleton(SkeletonData data)
        {
            Data = data;
            mBones = data.mBones.ToDictionary(n => n, n => new Bone(n));
        }
        public SkeletonData Data { get; }
        public string SkinName { get; private set; }
        public float r = 1, g = 1, b = 1, a = 1;

        public Bone FindBone(string boneName) => boneName != null && mBones.TryGetValue(boneName, out Bone lBone) ? lBone : null;
        /// <summary>
        /// Only the name is kept and no skin is looked up, so an unknown name raises nothing here,
        /// while the Spine runtime throws ArgumentException for a skin the skeleton data does not
        /// hold.
        /// </summary>
        public void SetSkin(string skinName) => SkinName = skinName;
        public void SetColor(Color color) { r = color.r; g = color.g; b = color.b; a = color.a; }
    }

    public class TrackEntry
    {
        internal bool mStarted, mEnded;
        internal float mLast;

        internal TrackEntry(int trackIndex, Animation animation, bool loop) { TrackIndex = trackIndex; Animation = animation; Loop = loop; }
        public int TrackIndex { get; }
        public Animation Animation { get; }
        public bool Loop { get; set; }
        public float Delay { get; set; }
        public float TrackTime { get; set; }
        public float TimeScale { get; set; } = 1;
        public TrackEntry Next { get; internal set; }

        public event TrackEntryDelegate Start, End, Complete;
        public event TrackEntryEventDelegate Event;

        internal void onStart() => Start?.Invoke(this);
        internal void onEnd() => End?.Invoke(this);
        internal void onComplete() => Complete?.Invoke(this);
        internal void onEvent(Event e) => Event?.Invoke(this, e);

        public override string ToString() => Animation.Name;
    }

    public class AnimationState
    {
        readonly List<TrackEntry> mTracks = new List<TrackEntry>();

        public AnimationState(SkeletonData data) { Data = data; }
        public SkeletonData Data { get; }
        public float TimeScale { get; set; } = 1;

        public event TrackEntryDelegate Start, End, Complete;
        public event TrackEntryEventDelegate Event;

        public TrackEntry GetCurrent(int trackIndex) => trackIndex >= 0 && trackIndex < mTracks.Count ? mTracks[trackIndex] : null;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry lEntry = new TrackEntry(trackIndex, findAnimation(animationName), loop);
            setCurrent(trackIndex, lEntry);
            return lEntry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry lLast = GetCurrent(trackIndex);
            if (lLast == null) return SetAnimation(trackIndex, animationName, loop);
            while (lLast.Next != null) lLast = lLast.Next;
            if (delay <= 0)
            {
                float lDuration = lLast.Animation.duration;
                if (lLast.Loop && lDuration > 0) delay += lDuration * (1 + (int)(lLast.TrackTime / lDuration));
                else delay += Math.Max(lDuration, lLast.TrackTime);
            }
            TrackEntry lEntry = new TrackEntry(trackIndex, findAnimation(animationName), loop) { Delay = delay };
            lLast.Next = lEntry;
            return lEntry;
        }

        public void ClearTracks()
        {
            for (int i = 0; i < mTracks.Count; i++) ClearTrack(i);
        }

        public void ClearTrack(int trackIndex)
        {
            TrackEntry lCurrent = GetCurrent(trackIndex);
            if (lCurrent == null) return;
            mTracks[trackIndex] = null;
            end(lCurrent);
        }

        // Advances every track by delta seconds (times TimeScale) and raises what they pass.
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < mTracks.Count; i++)
            {
                TrackEntry lEntry = mTracks[i];
                if (lEntry == null) continue;
                if (!lEntry.mStarted)
                {
                    lEntry.mStarted = true;
                    lEntry.mLast = lEntry.TrackTime - 1e-5f;
                    lEntry.onStart();
                    Start?.Invoke(lEntry);
                    if (GetCurrent(i) != lEntry) continue;
                }
                float lFrom = lEntry.mLast;
                lEntry.TrackTime += delta * lEntry.TimeScale;
                lEntry.mLast = lEntry.TrackTime;
                if (!raise(i, lEntry, lFrom, lEntry.TrackTime)) continue;
                TrackEntry lNext = lEntry.Next;
                if (lNext != null && lEntry.TrackTime >= lNext.Delay) setCurrent(i, lNext);
            }
        }

        // Raises the events and completions of entry between track times from (exclusive) and to; false when replaced.
        bool raise(int trackIndex, TrackEntry entry, float from, float to)
        {
            float lDuration = entry.Animation.duration;
            if (lDuration <= 0)
            {
                if (entry.Loop || from < 0) complete(entry);
                return GetCurrent(trackIndex) == entry;
            }
            for (int lCycle = from < 0 ? 0 : (int)(from / lDuration); lCycle * lDuration <= to; lCycle++)
            {
                if (!entry.Loop && lCycle > 0) break;
                float lStart = lCycle * lDuration;
                foreach (Event e in entry.Animation.mEvents)
                {
                    float t = lStart + e.Time;
                    if (t <= from || t > to) continue;
                    entry.onEvent(e);
                    Event?.Invoke(entry, e);
                    if (GetCurrent(trackIndex) != entry) return false;
                }
                float lEnd = lStart + lDuration;
                if (lEnd > from && lEnd <= to)
                {
                    complete(entry);
                    if (GetCurrent(trackIndex) != entry) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// An animation name that the data lacks still gives an entry that plays for
        /// DefaultDuration and has no events, where the Spine runtime's SetAnimation and
        /// AddAnimation throw ArgumentException for an animation that is not found.
        /// </summary>
        Animation findAnimation(string animationName) =>
            Data.FindAnimation(animationName) ?? new Animation(animationName, SkeletonData.DefaultDuration, Array.Empty<Event>());

        void setCurrent(int trackIndex, TrackEntry entry)
        {
            while (mTracks.Count <= trackIndex) mTracks.Add(null);
            TrackEntry lOld = mTracks[trackIndex];
            mTracks[trackIndex] = entry;
            if (lOld != null) end(lOld);
        }

        void complete(TrackEntry entry)
        {
            entry.onComplete();
            Complete?.Invoke(entry);
        }

        void end(TrackEntry entry)
        {
            if (entry.mEnded) return;
            entry.mEnded = true;
            entry.onEnd();
            End?.Invoke(entry);
        }
    }
}
