/*
 * Plays Idle1 once on the mine skeleton, then switches to a looping Idle2 when the End handler
 * reports that Idle1 has finished. Spine events named ParticleEventStart and ParticleEventEnd
 * start and stop the attached particle system, so the effect follows the animation's own timing.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using Event = Spine.Event;
using Random = UnityEngine.Random;

public class MineScript : MonoBehaviour
{
	public ParticleSystem m_Particle;

	private SkeletonAnimation m_SkeletonAnimation;
	private bool isDown;

	private void OnEnable()
	{
		if (m_SkeletonAnimation == null)
		{
			m_SkeletonAnimation = gameObject.GetComponent<SkeletonAnimation>();
		}

		if (m_SkeletonAnimation.state == null)
		{
			m_SkeletonAnimation.Initialize(false);
		}

		m_SkeletonAnimation.state.SetAnimation(0, "Idle1", false);

		// Handlers are added on every enable and removed in OnDisable, so toggling the object
		// keeps one subscription each.
		m_SkeletonAnimation.state.End += OnEnd;
		m_SkeletonAnimation.state.Event += OnEvent;

		m_Particle.gameObject.SetActive(true);
	}
	
	private void OnDisable()
	{
		if (m_SkeletonAnimation != null)
		{
			m_SkeletonAnimation.state.End -= OnEnd;
			m_SkeletonAnimation.state.Event -= OnEvent;
		}
	}

	private void OnEnd(TrackEntry trackEntry)
	{
		if (trackEntry.animation.name == "Idle1")
		{
			m_SkeletonAnimation.state.SetAnimation(0, "Idle2", true);
		}
	}

	private void OnEvent(TrackEntry trackEntry, Event e)
	{
		if (e.data.name == "ParticleEventStart")
		{
			m_Particle.Play();
		}
		else if (e.data.name == "ParticleEventEnd")
		{
			m_Particle.Stop();
		}
	}
}
