/*
 * Walks a Spine child named Dog back and forth between two points. After a random
 * m_MinTimer..m_MaxTimer wait, it walks from start to finish, plays Idle3 three times, then walks
 * straight back and waits again. Action runs each leg, and OnEnd counts Idle3 endings before
 * starting the return leg.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;

public class ShamanRunnerScript : MonoBehaviour
{
	private SkeletonAnimation m_SkeletonAnimation;

	public Transform m_StartPosition;
	public Transform m_FinishPosition;

	public float m_MinTimer = 5f;
	public float m_MaxTimer = 15.5f;

	public bool isScale; 
	private float m_Speed = 0.5f;
	private float duration;
	private float max = 1.35f;
	private float min = 0.7f;

	private int stage;
	private int count;

	void Start()
	{
		m_SkeletonAnimation = transform.gameObject.transform.FindChild("Dog").GetComponent<SkeletonAnimation>();
		if (m_SkeletonAnimation.state == null)
		{
			m_SkeletonAnimation.Initialize(false);
		}

		m_SkeletonAnimation.state.End += OnEnd;

		stage = 1;
		StartCoroutine(Action(Random.Range(m_MinTimer, m_MaxTimer), true));
	}

	void OnEnd(Spine.TrackEntry trackEntry)
	{
		if (trackEntry.animation.name == "Idle3")
		{
			count++;
			// The third ending brings count to 3. It is reset before the return leg so that the
			// next visit plays Idle3 three times again.
			if (count < 3)
			{
				m_SkeletonAnimation.state.SetAnimation(0, "Idle3", false);
			}
			else
			{
				count = 0;
				StartCoroutine(Action(0f, false));
			}
		}
	}

	IEnumerator Action(float timer, bool direction)
	{
		yield return new WaitForSeconds(timer);
		if (direction)
		{
			// The character snaps to the leg's start point, so each leg begins from a known spot
			// whatever the previous tween left.
			transform.position = m_StartPosition.position;
			transform.localScale = new Vector3(-1f, 1f, 1f);
			// The duration is distance divided by m_Speed. For example, a walk of 2 units takes 4
			// seconds at 0.5 units per second.
			duration = Vector2.Distance (transform.localPosition,m_FinishPosition.localPosition) / m_Speed;
			m_SkeletonAnimation.state.SetAnimation(0, "Walk", true);
			if (isScale)
			{
				// With isScale set, the character grows from 0.7 to 1.35 on the way out and
				// shrinks back on return. Here x stays negative to keep it facing the outbound
				// way.
				transform.localScale = new Vector3(-min, min, 1f);
				transform.DOScaleX (-max, duration).SetEase(Ease.Linear);
				transform.DOScaleY (max, duration).SetEase(Ease.Linear);
			}
			transform.DOLocalMove(m_FinishPosition.localPosition, duration).SetEase(Ease.Linear).OnComplete(()=>
				{
					m_SkeletonAnimation.state.SetAnimation(0, "Idle3", false);
				});
		} else
		{
			transform.position = m_FinishPosition.position;
			transform.localScale = new Vector3(1f, 1f, 1f);
			m_SkeletonAnimation.state.SetAnimation(0, "Walk", true);
			duration = Vector2.Distance (transform.localPosition,m_StartPosition.localPosition) / m_Speed;
			if (isScale)
			{
				transform.localScale = new Vector3(max, max, 1f);
				transform.DOScaleX (min,duration).SetEase(Ease.Linear);
				transform.DOScaleY (min,duration).SetEase(Ease.Linear);
			}
			transform.DOLocalMove(m_StartPosition.localPosition, duration).SetEase(Ease.Linear).OnComplete(()=>
			{
				// Passing !direction (true) makes the next call an outbound leg after a fresh
				// random wait.
				StartCoroutine(Action(Random.Range(m_MinTimer, m_MaxTimer), !direction));
			});
		}
	}

}
