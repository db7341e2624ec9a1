// Stand-in for the Spine runtime (Spine): animation state, track entries, events, skeletons and slots.
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

namespace Spine
{
	public class Animation
	{
		public string name;
		internal float duration;
		internal List<(float time, Event e)> events = new List<(float time, Event e)>();
	}

	public class EventData
	{
		public string name;
	}

	public class Event
	{
		public EventData data;
	}

	public class TrackEntry
	{
		public Animation animation;
		internal bool loop;
		internal float time;
	}

	public class SlotData
	{
		public string name;
	}

	public class Slot
	{
		public SlotData data;
		public float r = 1, g = 1, b = 1, a = 1;

		public void SetColor(Color color)
		{
			r = color.r; g = color.g; b = color.b; a = color.a;
		}
	}

	public class ExposedList<T>
	{
		public T[] Items;
		public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)Items).GetEnumerator();
	}

	public class Skeleton
	{
		public bool flipX;
		public string Skin { get; private set; }
		public ExposedList<Slot> slots = new ExposedList<Slot>();
		public ExposedList<Slot> Slots => slots;

		/// <summary>
		/// This stub keeps any name and changes nothing on the skeleton; Spine's SetSkin(string)
		/// throws an ArgumentException for a skin the data lacks, and otherwise applies that skin's
		/// attachments.
		/// </summary>
		public void SetSkin(string skinName)
		{
			Skin = skinName;
		}
	}

	public class AnimationState
	{
		public float TimeScale = 1;
		public event Action<TrackEntry> End;
		public event Action<TrackEntry, Spine.Event> Event;
		readonly SkeletonDataAsset data;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public AnimationState(SkeletonDataAsset data)
		{
			this.data = data;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			// Any name plays here; Spine's SetAnimation throws an ArgumentException when the
			// skeleton data has no animation of that name.
			var a = new Animation { name = animationName, duration = data.durations.TryGetValue(animationName, out float d) ? d : 1 };
			if (data.events.TryGetValue(animationName, out var keyed))
				foreach (var k in keyed) a.events.Add((k.time, new Spine.Event { data = new EventData { name = k.name } }));
			var entry = new TrackEntry { animation = a, loop = loop };
			while (tracks.Count <= trackIndex) tracks.Add(null);
			TrackEntry old = tracks[trackIndex];
			tracks[trackIndex] = entry;
			if (old != null) End?.Invoke(old);
			return entry;
		}

		public void ClearTrack(int trackIndex)
		{
			TrackEntry old = trackIndex < tracks.Count ? tracks[trackIndex] : null;
			if (old == null) return;
			tracks[trackIndex] = null;
			End?.Invoke(old);
		}

		public void Update(float delta)
		{
			TrackEntry[] now = tracks.ToArray();
			for (int i = 0; i < now.Length; i++)
			{
				TrackEntry e = now[i];
				if (e == null || tracks[i] != e) continue;
				float d = e.animation.duration, t0 = e.time, t1 = t0 + delta * TimeScale;
				e.time = t1;
				bool ends = !e.loop && t1 >= d;
				// Events keyed at [t0, t1) fire, repeated each loop; an ending entry fires all it has left.
				int k1 = e.loop && d > 0 ? (int)(t1 / d) : 0;
				for (int k = e.loop && d > 0 ? (int)(t0 / d) : 0; k <= k1; k++)
					foreach (var (time, ev) in e.animation.events)
					{
						float at = k * d + time;
						if (at >= t0 && (at < t1 || ends) && tracks[i] == e) Event?.Invoke(e, ev);
					}
				if (ends && tracks[i] == e)
				{
					tracks[i] = null;
					End?.Invoke(e);
				}
			}
		}
	}
}
