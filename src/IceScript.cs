/*
 * Loops a single Spine skeleton through Idle, a random wait of 5–8 seconds, Emerge and Idle2, then
 * back to Idle with a new wait. OnEnd moves the loop forward, and it is subscribed in OnEnable and
 * unsubscribed in OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class IceScript : MonoBehaviour
{
	public float m_MinTimer = 5f;
	public float m_MaxTimer = 8f;
	private SkeletonAnimation m_SkeletonAnimation;

	void OnEnable ()
	{
		// Fetched on each enable; if the component or its state is missing, nothing starts.
		m_SkeletonAnimation = gameObject.GetComponent<SkeletonAnimation>();

		if(m_SkeletonAnimation == null || m_SkeletonAnimation.state == null)
			return;
			
		m_SkeletonAnimation.state.SetAnimation(0, "Idle", false);
		m_SkeletonAnimation.state.End += OnEnd;
		StartCoroutine(Animation(Random.Range(m_MinTimer, m_MaxTimer)));
	}

	void OnDisable ()
	{
		if(m_SkeletonAnimation == null || m_SkeletonAnimation.state == null)
			return;

		// Removing the handler keeps it from being added a second time on the next enable.
		m_SkeletonAnimation.state.End -= OnEnd;
	}

	IEnumerator Animation (float timer)
	{
		yield return new WaitForSeconds(timer);
		m_SkeletonAnimation.state.SetAnimation(0, "Emerge", false);
	}

	void OnEnd (Spine.TrackEntry entry)
	{
		if(entry.animation.name == "Emerge")
			m_SkeletonAnimation.state.SetAnimation(0, "Idle2", false);
		else if(entry.animation.name == "Idle2")
		{
			m_SkeletonAnimation.state.SetAnimation(0, "Idle", false);
			StartCoroutine(Animation(Random.Range(m_MinTimer, m_MaxTimer)));
		}
	}
}
