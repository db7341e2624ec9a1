// Stand-in for the Unity engine (UnityEngine): Animator and particle systems (state only, no drawing).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public float speed = 1;
		internal string m_State;
		internal Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		internal HashSet<string> m_Triggers = new HashSet<string>();
		public void Play(string stateName) => m_State = stateName;
		public void SetBool(string name, bool value) => m_Bools[name] = value;
		public void SetTrigger(string name) => m_Triggers.Add(name);
	}

	public class ParticleSystem : Component
	{
		public bool loop;
		public bool isPlaying { get; private set; }
		internal MinMaxCurve m_VelocityX;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule { m_System = this };

		public struct MinMaxCurve
		{
			public float constantMin, constantMax;
			public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
		}

		// Writes through to its particle system, as Unity's modules do.
		public struct VelocityOverLifetimeModule
		{
			internal ParticleSystem m_System;
			public MinMaxCurve x { get => m_System.m_VelocityX; set => m_System.m_VelocityX = value; }
		}
	}

	public class EllipsoidParticleEmitter : Component
	{
		public Vector3 localVelocity;
	}
}
