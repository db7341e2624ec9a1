// Stand-in for the Spine runtime (Spine.Unity): the skeleton component and its placeholder data.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine.Unity
{
	// The art is missing: the scene names each animation's length (1 s if not named), its keyed events and the slots.
	public class SkeletonDataAsset : UnityEngine.Object
	{
		public Dictionary<string, float> durations = new Dictionary<string, float>();
		public Dictionary<string, List<(float time, string name)>> events = new Dictionary<string, List<(float time, string name)>>();
		public List<string> slotNames = new List<string>();
	}

	public class SkeletonAnimation : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public float timeScale = 1;
		[NonSerialized] public AnimationState state;
		[NonSerialized] public Skeleton skeleton;
		public Skeleton Skeleton { get { Initialize(false); return skeleton; } }

		void Awake()
		{
			Initialize(false);
		}

		public void Initialize(bool overwrite)
		{
			if (state != null && !overwrite) return;
			SkeletonDataAsset data = skeletonDataAsset ?? new SkeletonDataAsset();
			state = new AnimationState(data);
			skeleton = new Skeleton();
			skeleton.slots.Items = data.slotNames.Select(n => new Slot { data = new SlotData { name = n } }).ToArray();
		}

		void Update()
		{
			state.Update(Time.deltaTime * timeScale);
		}
	}
}
