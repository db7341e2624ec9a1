// Stand-in for the Unity engine (UnityEngine): Animator (state and a placeholder clip) and particle systems (state only, no drawing).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public float speed = 1;
		// The clips' art is missing: the scene gives a placeholder clip that loops over its length, its events
		// calling their methods by name on the object's scripts at their times, as the engine's animation events do.
		public float clipLength;
		public List<(float time, string method)> clipEvents = new List<(float time, string method)>();
		internal float m_Time;
		internal string m_State;
		internal Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		internal HashSet<string> m_Triggers = new HashSet<string>();
		public void Play(string stateName) => m_State = stateName;
		public void SetBool(string name, bool value) => m_Bools[name] = value;
		public void SetTrigger(string name) => m_Triggers.Add(name);

		internal void Step(float delta)
		{
			if (clipLength <= 0) return;
			float t0 = m_Time, t1 = m_Time += delta * speed;
			for (int k = (int)(t0 / clipLength); k <= (int)(t1 / clipLength); k++)
				foreach (var (time, method) in clipEvents)
					if (k * clipLength + time >= t0 && k * clipLength + time < t1)
						foreach (var b in gameObject.m_Components.OfType<MonoBehaviour>().ToList()) Engine.Send(b, method);
		}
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
