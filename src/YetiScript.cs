/*
 * Cycles a Spine skeleton through a hidden FadeOut state and a wait of 10–14 seconds, then
 * Appearing, two plays of Idle, and Disappearing, before returning to FadeOut. OnEnd chains the
 * steps, and the count field limits how many times Idle repeats.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;

public class YetiScript : MonoBehaviour
{
	public float m_MinTimer = 10f;
	public float m_MaxTimer = 14f;
	private SkeletonAnimation m_SkeletonAnimation;
	/// <summary>
	/// Number of Idle plays started in the current appearance, reset to 0 when Appearing begins.
	/// </summary>
	private int count;

	void OnEnable ()
	{
		m_SkeletonAnimation = gameObject.GetComponent<SkeletonAnimation>();

		if(m_SkeletonAnimation == null || m_SkeletonAnimation.state == null)
			return;
		
		m_SkeletonAnimation.state.End += OnEnd;
		m_SkeletonAnimation.state.SetAnimation(0, "FadeOut", false);
		StartCoroutine(Animation(Random.Range(m_MinTimer, m_MaxTimer)));
	}

	void OnDisable ()
	{
		StopAllCoroutines();
		if(m_SkeletonAnimation == null || m_SkeletonAnimation.state == null)
			return;

		m_SkeletonAnimation.state.End -= OnEnd;
		m_SkeletonAnimation.state.ClearTrack(0);
	}

	IEnumerator Animation (float timer)
	{
		yield return new WaitForSeconds(timer);
		count = 0;
		m_SkeletonAnimation.state.SetAnimation(0, "Appearing", false);
	}

	/// <summary>
	/// Trace: Appearing ends, Idle starts and count becomes 1; Idle ends with count 1, Idle replays
	/// and count becomes 2; Idle ends with count 2, Disappearing starts.
	/// </summary>
	void OnEnd (Spine.TrackEntry entry)
	{
		if(entry.animation.name == "Appearing")
		{
			m_SkeletonAnimation.state.SetAnimation(0, "Idle", false);
			count ++;
		}
		else if(entry.animation.name == "Idle")
		{
			if(count == 1)
			{
				m_SkeletonAnimation.state.SetAnimation(0, "Idle", false);
				count ++;
			}
			else
				m_SkeletonAnimation.state.SetAnimation(0, "Disappearing", false);
		}
		else if(entry.animation.name == "Disappearing")
		{
			m_SkeletonAnimation.state.SetAnimation(0, "FadeOut", false);
			// Unity cannot start a coroutine on an inactive object, so the next cycle is scheduled
			// only while this object and its parent are active.
			if(gameObject.transform.parent.gameObject.activeInHierarchy && gameObject.activeInHierarchy)
				StartCoroutine(Animation(Random.Range(m_MinTimer, m_MaxTimer)));
		}
	}
}
