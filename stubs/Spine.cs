// Stand-in for Spine's runtime and its Unity components, and for the standard-asset
// BloomOptimized. AnimationState keeps the animation per track (track 0's is AnimationName), mixes,
// TimeScale and ClearTrack; its Event is raised by the host where the animation's own events would
// fire. Skeleton keeps its skin and FlipX; the rest keeps its fields. Not Spine's code.
using System.Collections.Generic;

namespace Spine
{
	public class EventData
	{
		public string Name { get; private set; }
		public EventData(string name) { Name = name; }
	}

	public class Event
	{
		public EventData Data { get; private set; }
		public Event(EventData data) { Data = data; }
	}

	public class TrackEntry
	{
		public string AnimationName { get; internal set; }
	}

	public class AnimationStateData
	{
		Dictionary<string, float> mixes = new Dictionary<string, float>();
		public void SetMix(string fromName, string toName, float duration) { mixes[fromName + ">" + toName] = duration; }
	}

	public class AnimationState
	{
		public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);
		public event TrackEntryEventDelegate Event;
		public AnimationStateData Data { get; private set; } = new AnimationStateData();
		public float TimeScale = 1;
		Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			return tracks[trackIndex] = new TrackEntry { AnimationName = animationName };
		}
		public void ClearTrack(int trackIndex) { tracks.Remove(trackIndex); }
		public TrackEntry GetCurrent(int trackIndex) { TrackEntry t; return tracks.TryGetValue(trackIndex, out t) ? t : null; }

		/// <summary>Raised by the host where the animation's event would fire.</summary>
		public void FireEvent(string name)
		{
			if (Event != null) Event(GetCurrent(0), new Event(new EventData(name)));
		}
	}

	public class Skin
	{
		public string name { get; private set; }
		public Skin(string name) { this.name = name; }
	}

	public class Skeleton
	{
		public Skin skin { get; private set; }
		public bool FlipX;
		public void SetSkin(string skinName) { skin = new Skin(skinName); }
	}
}

namespace Spine.Unity
{
	using UnityEngine;

	public class SkeletonRenderer : MonoBehaviour
	{
		public string initialSkinName = "default";
		public Spine.Skeleton skeleton;
		public Spine.Skeleton Skeleton { get { return skeleton; } }

		void Awake()
		{
			skeleton = new Spine.Skeleton();
			skeleton.SetSkin(initialSkinName);
		}
	}

	public class SkeletonAnimation : SkeletonRenderer
	{
		public Spine.AnimationState state = new Spine.AnimationState();
		public string AnimationName { get { TrackEntry t = state.GetCurrent(0); return t == null ? "" : t.AnimationName; } }
	}

	public class SkeletonAnimator : SkeletonRenderer { }

	public class BoneFollower : MonoBehaviour
	{
		public SkeletonRenderer skeletonRenderer;
		public string boneName;
		public bool followBoneRotation = true, followZPosition = true, followLocalScale, followSkeletonFlip = true;
	}
}

namespace UnityStandardAssets.ImageEffects
{
	public class BloomOptimized : UnityEngine.MonoBehaviour
	{
		public float threshold = 0.25f;
		public float intensity = 0.75f;
	}
}
