// Stand-in for the Spine runtime (namespaces Spine and Spine.Unity): skeleton data with one blank
// animation, an animation state with tracks, and SkeletonGraphic, the UI component that plays it.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine
{
    public class Animation
    {
        internal Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        internal string Name { get; private set; }
        public float Duration { get; private set; }
    }

    /// <summary>The art is missing: the data holds one blank animation of 1 second.</summary>
    public class SkeletonData
    {
        private readonly List<Animation> m_Animations = new List<Animation> { new Animation("animation", 1f) };

        public IEnumerable<Animation> Animations { get { return m_Animations; } }

        internal Animation FindAnimation(string animationName)
        {
            foreach (Animation a in m_Animations)
                if (a.Name == animationName) return a;
            return null;
        }
    }

    public class TrackEntry
    {
        public float TrackTime { get; set; }
        public float TimeScale { get; set; } = 1f;
    }

    public class AnimationState
    {
        private readonly SkeletonData m_Data;
        private readonly Dictionary<int, TrackEntry> m_Tracks = new Dictionary<int, TrackEntry>();

        public AnimationState(SkeletonData data) { m_Data = data; }

        /// <summary>An animation missing from the blank data plays as a blank one of 1 second.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            // Unlike Spine, whose SetAnimation throws ArgumentException for a name the skeleton
            // data lacks, this stub plays a made-up blank animation of 1 second.
            return SetAnimation(trackIndex, m_Data.FindAnimation(animationName) ?? new Animation(animationName, 1f), loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException("animation");
            // The animation and loop flag are not kept on the entry, and the track never ends; in
            // Spine the entry holds both.
            TrackEntry entry = new TrackEntry();
            m_Tracks[trackIndex] = entry;
            return entry;
        }

        public void ClearTrack(int trackIndex) { m_Tracks.Remove(trackIndex); }

        internal void Update(float delta)
        {
            foreach (TrackEntry e in m_Tracks.Values) e.TrackTime += delta * e.TimeScale;
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject { }

    public class SkeletonGraphic : MaskableGraphic
    {
        private SkeletonData m_SkeletonData;
        private Spine.AnimationState m_State;

        public float timeScale { get; set; } = 1f;
        public bool unscaledTime { get; set; }

        public SkeletonData SkeletonData
        {
            get
            {
                if (m_SkeletonData == null) m_SkeletonData = new SkeletonData();
                return m_SkeletonData;
            }
        }

        public Spine.AnimationState AnimationState
        {
            get
            {
                if (m_State == null) m_State = new Spine.AnimationState(SkeletonData);
                return m_State;
            }
        }

        public virtual void Update()
        {
            Update(unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        /// <summary>Advances the tracks by deltaTime scaled by timeScale.</summary>
        public virtual void Update(float deltaTime)
        {
            AnimationState.Update(deltaTime * timeScale);
        }
    }
}
