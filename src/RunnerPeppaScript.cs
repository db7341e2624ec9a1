/*
 * Drives a Spine character through a repeating loop. It idles for a random
 * m_StartTimerMin..m_StartTimerMax seconds, then walks via the door to the log while growing and
 * plays Release. Next it walks to the cauldron, plays Fire, and idles playfully for 5–8 seconds.
 * Then it plays Quenching and walks back to the start while shrinking, and the loop begins again.
 * Coroutines and DOTween completion callbacks start the timed steps. OnEnd, subscribed to the
 * state's End event, chooses the next step from the name of the animation that ended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;

public class RunnerPeppaScript : MonoBehaviour
{
	private SkeletonAnimation m_SkeletonAnimation;

	public Transform m_LogPosition;
	public Transform m_CauldronPosition;
	public Transform m_DoorPosition;
	public Transform m_StartPosition;
	public float m_StartTimerMin = 14f;
	public float m_StartTimerMax = 20f;
	private float m_FireTimerMin = 5f;
	private float m_FireTimerMax = 8f;

	void OnEnable()
	{
		if (m_SkeletonAnimation == null)
		{
			m_SkeletonAnimation = transform.GetComponent<SkeletonAnimation>();
		}

		// The state is built here if it is not ready yet, because the lines below use it straight
		// away.
		if (m_SkeletonAnimation.state == null)
		{
			m_SkeletonAnimation.Initialize(false);
		}
			
		StartCoroutine(MoveToLog(Random.Range(m_StartTimerMin, m_StartTimerMax)));

		// The handler is removed again in OnDisable, so each enabled period holds one
		// subscription.
		this.m_SkeletonAnimation.state.End += OnEnd;
	}

	void OnDisable()
	{
		this.m_SkeletonAnimation.state.End -= OnEnd;
	}

	void OnEnd(Spine.TrackEntry trackEntry)
	{
		// release ending
		if (trackEntry.animation.name == "Release")
		{
			m_SkeletonAnimation.state.SetAnimation(0, "Walk2", true);

			m_SkeletonAnimation.transform.DOLocalMove(m_CauldronPosition.localPosition, 1f).SetEase(Ease.Linear).OnComplete(() =>
				{
					// go to fire anim
					m_SkeletonAnimation.state.SetAnimation(0, "Fire", false);
				});
		}
		else if (trackEntry.animation.name == "Fire")
		{
			m_SkeletonAnimation.state.SetAnimation(0, "Playful", true);
			// ComeBack plays Quenching after m_FireTimerMin..m_FireTimerMax seconds. The end of
			// Quenching then starts the walk home below.
			StartCoroutine(ComeBack(Random.Range(m_FireTimerMin, m_FireTimerMax)));
		}
		else if (trackEntry.animation.name == "Quenching")
		{
			m_SkeletonAnimation.state.SetAnimation(0, "Walk", true);

			// Negating x turns the character to face the other way for the trip home. The matching
			// flip in OnComplete turns it back.
			m_SkeletonAnimation.transform.localScale = new Vector3(-m_SkeletonAnimation.transform.localScale.x, m_SkeletonAnimation.transform.localScale.y, m_SkeletonAnimation.transform.localScale.z);
			// Example: x is -0.8 after MoveToLog. The flip makes it 0.8, this tween shrinks it to
			// 0.6 over 2 seconds, and the flip on arrival leaves -0.6 before the next trip tweens
			// it to -0.8.
			m_SkeletonAnimation.transform.DOScaleX(0.6f, 2f).SetEase(Ease.Linear);
			m_SkeletonAnimation.transform.DOScaleY (0.6f, 2f).SetEase(Ease.Linear);
			m_SkeletonAnimation.transform.DOLocalMove(m_StartPosition.localPosition, 2f).SetEase(Ease.Linear).OnComplete(() => {
				m_SkeletonAnimation.transform.localScale = new Vector3(-m_SkeletonAnimation.transform.localScale.x, m_SkeletonAnimation.transform.localScale.y, m_SkeletonAnimation.transform.localScale.z);
				StartCoroutine(MoveToLog(Random.Range(m_StartTimerMin, m_StartTimerMax)));
			});
		}
	}

	IEnumerator ComeBack(float timer)
	{
		yield return new WaitForSeconds(timer);
		m_SkeletonAnimation.state.SetAnimation(0, "Quenching", false);
	}

	IEnumerator MoveToLog(float timer)
	{
		m_SkeletonAnimation.state.SetAnimation(0, "Idle2", true);
		yield return new WaitForSeconds(timer);
		m_SkeletonAnimation.state.SetAnimation(0, "Walk", true);
		// The walk has two legs: to the door in 0.9 seconds, then to the log in 1.4 seconds while
		// scaling up. Release plays on arrival and hands control back to OnEnd.
		m_SkeletonAnimation.gameObject.transform.DOLocalMove(m_DoorPosition.localPosition, 0.9f).SetEase(Ease.Linear).OnComplete(()=>
			{		
				m_SkeletonAnimation.transform.DOScaleX(-0.8f, 1.4f).SetEase(Ease.Linear);
				m_SkeletonAnimation.transform.DOScaleY(0.8f, 1.4f).SetEase(Ease.Linear);
				m_SkeletonAnimation.gameObject.transform.DOLocalMove(m_LogPosition.localPosition, 1.4f).SetEase(Ease.Linear).OnComplete(() =>
					{
						m_SkeletonAnimation.state.SetAnimation(0, "Release", false);
					});
			});
	}
}
