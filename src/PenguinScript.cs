/*
 * Walks a Spine skeleton back and forth between two local positions, each leg tweened over 14
 * seconds. It pauses 3–10 seconds at each end, playing Idle at the finish and Idle2 at the start.
 * The direction field alternates the legs, and each tween's completion schedules the next pause.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using Spine.Unity;

public class PenguinScript : MonoBehaviour
{
	public Transform m_StartPosition;
    public Transform m_FinishPosition;
	public float m_TimerStayMin = 3f;
	public float m_TimerStayMax = 10f;
	public SkeletonAnimation m_SkeletonAnimation;
	private bool direction;

	void OnEnable ()
	{
		// Resetting to true makes the first walk after each enable head toward m_FinishPosition.
		direction = true;

		if(m_SkeletonAnimation == null || m_SkeletonAnimation.state == null)
			return;
		
		m_SkeletonAnimation.state.SetAnimation(0, "Idle", true);
		StartCoroutine(Play(Random.Range(m_TimerStayMin, m_TimerStayMax)));
	}

	void OnDisable ()
	{
		if(m_SkeletonAnimation == null || m_SkeletonAnimation.state == null)
			return;

		m_SkeletonAnimation.state.ClearTrack(0);
		StopAllCoroutines();
		// Killing the move tween also keeps its OnComplete from restarting the loop after disable.
		m_SkeletonAnimation.transform.DOKill();
	}

	IEnumerator Play (float timer)
	{
		yield return new WaitForSeconds(timer);
		if(direction)
		{
			m_SkeletonAnimation.state.SetAnimation(0, "Walk", true);
			m_SkeletonAnimation.gameObject.transform.DOLocalMove(m_FinishPosition.localPosition, 14).OnComplete(()=>
			{
				m_SkeletonAnimation.state.SetAnimation(0, "Idle", true);
				if(gameObject.transform.parent.gameObject.activeInHierarchy && gameObject.activeInHierarchy)
					StartCoroutine(Play(Random.Range(m_TimerStayMin, m_TimerStayMax)));
			});
		}
		else
		{
			m_SkeletonAnimation.state.SetAnimation(0, "WalkBack", true);
			m_SkeletonAnimation.gameObject.transform.DOLocalMove(m_StartPosition.localPosition, 14).OnComplete(()=>
			{
				m_SkeletonAnimation.state.SetAnimation(0, "Idle2", true);
				if(gameObject.transform.parent.gameObject.activeInHierarchy && gameObject.activeInHierarchy)
					StartCoroutine(Play(Random.Range(m_TimerStayMin, m_TimerStayMax)));
			});
		}
		// The flip happens after the tween starts, so this leg used the old value and the next
		// call goes the other way.
		direction = !direction;
	}
}
