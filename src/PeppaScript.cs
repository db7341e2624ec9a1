/*
 * Runs a looping scene for a character skeleton through a chain of coroutines, tween callbacks and
 * Spine End events. MoveToLog idles at the start, walks to the door and on to the log while
 * rescaling, and plays Release. The end of Release walks to the cauldron and plays Fire; the end
 * of Fire plays Playful, and ComeBack waits before Quenching. The end of Quenching walks back
 * while scaling down, then schedules MoveToLog again, so each step depends on the previous
 * animation's name.
 */
using System.Collections;
using DG.Tweening;
using Alrelix;
using Spine;
using Spine.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

public class PeppaScript : MonoBehaviour
{
	public SkeletonAnimation m_SkeletonAnimation;

	public Transform m_LogPosition;
	public Transform m_CauldronPosition;
	public Transform m_DoorPosition;
	public Transform m_StartPosition;

	public float m_StartTimerMin = 14.0f;
	public float m_StartTimerMax = 20.00f;

	private float m_FireTimerMin = 5.0f;
	private float m_FireTimerMax = 8.0f;

	private void OnEnable()
	{
		if (m_SkeletonAnimation == null)
		{
			m_SkeletonAnimation = transform.FindChild("Character").GetComponent<SkeletonAnimation>();
		}

		if (m_SkeletonAnimation.state == null)
		{
			m_SkeletonAnimation.Initialize(false);
		}

		m_SkeletonAnimation.state.SetAnimation(0, "Idle2", false);
		
		StopAllCoroutines();
		StartCoroutine(MoveToLog(Random.Range(m_StartTimerMin, m_StartTimerMax)));

		m_SkeletonAnimation.state.End += OnEnd;
	}

	private void OnDisable()
	{
		StopAllCoroutines();
		// Tweens are killed as well as coroutines, because the walks run as DOTween tweens whose
		// callbacks would otherwise keep the chain going.
		m_SkeletonAnimation.transform.DOKill();
		m_SkeletonAnimation.state.End -= OnEnd;
	}

	private void OnEnd(TrackEntry trackEntry)
	{
		if (trackEntry.animation.name == "Release")
		{
			//move to cauldron, fire
			m_SkeletonAnimation.state.SetAnimation(0, "Walk2", true);

			m_SkeletonAnimation.transform.DOLocalMove(m_CauldronPosition.localPosition, 1.0f)
				.SetEase(Ease.Linear)
				.OnComplete(() => 
				{
					m_SkeletonAnimation.state.SetAnimation(0, "Fire", false);
				});

		}
		else if (trackEntry.animation.name == "Fire")
		{
			m_SkeletonAnimation.state.SetAnimation(0, "Playful", true);
			//waiting
			StartCoroutine(ComeBack(Random.Range(m_FireTimerMin, m_FireTimerMax)));
		}
		else if (trackEntry.animation.name == "Quenching")
		{
			m_SkeletonAnimation.state.SetAnimation(0, "Walk", true);
			// Negating the x scale mirrors the character for the walk back; the completion
			// callback negates it again.
			m_SkeletonAnimation.transform.localScale = new Vector3(-m_SkeletonAnimation.transform.localScale.x,
				m_SkeletonAnimation.transform.localScale.y, m_SkeletonAnimation.transform.localScale.z);

			m_SkeletonAnimation.transform.DOScaleX(0.6f, 2).SetEase( Ease.Linear );
			m_SkeletonAnimation.transform.DOScaleY(0.6f, 2).SetEase( Ease.Linear ); 

			m_SkeletonAnimation.transform.DOLocalMove(m_StartPosition.localPosition, 2.0f)
				.SetEase(Ease.Linear)
				.OnComplete(() =>
				{
					m_SkeletonAnimation.transform.localScale = new Vector3(-m_SkeletonAnimation.transform.localScale.x,
						m_SkeletonAnimation.transform.localScale.y, m_SkeletonAnimation.transform.localScale.z);

					// StartCoroutine on an object that is inactive in its hierarchy throws.
					if (gameObject.activeInHierarchy)
					{
						StartCoroutine(MoveToLog(Random.Range(m_StartTimerMin, m_StartTimerMax)));
					}
				});
		}
	}

	private IEnumerator ComeBack(float timer)
	{
		yield return new WaitForSeconds(timer);
		m_SkeletonAnimation.state.SetAnimation(0, "Quenching", false);
	}

	private IEnumerator MoveToLog(float timer)
	{
		m_SkeletonAnimation.state.SetAnimation(0, "Idle2", true);
		m_SkeletonAnimation.transform.localPosition = m_StartPosition.localPosition;

		yield return new WaitForSeconds(timer);

		m_SkeletonAnimation.state.SetAnimation(0, "Walk", true);

		m_SkeletonAnimation.transform.DOLocalMove(m_DoorPosition.localPosition, 0.9f)
			.SetEase(Ease.Linear)
			.OnComplete(() =>
			{
				// Scale x goes to -0.8 while y goes to 0.8, so the character grows to 0.8 and
				// faces by the negative x during the 1.4 second walk to the log; the Quenching leg
				// tweens both axes back to 0.6.
				m_SkeletonAnimation.transform.DOScaleX(-0.8f, 1.4f)
					.SetEase(Ease.Linear);

				m_SkeletonAnimation.transform.DOScaleY(0.8f, 1.4f)
					.SetEase(Ease.Linear);

				m_SkeletonAnimation.transform.DOLocalMove(m_LogPosition.localPosition, 1.4f)
					.SetEase(Ease.Linear)
					.OnComplete(() =>
					{
						m_SkeletonAnimation.state.SetAnimation(0, "Release", false);
					});
			});
	}
}
