/*
 * Moves a cat skeleton back and forth between two ends in one of two modes chosen by isMap. With
 * isMap false, the Action coroutine hides the skeleton and places this object at a fixed point. It
 * then calls FollowPath, sets the walk animation and facing, shows the skeleton again, waits a
 * random time and restarts itself with the direction flipped. With isMap true, StartMove tweens
 * the child between m_Start and m_Finish, and each tween's completion calls it again with the
 * direction reversed.
 */
using System.Collections;
using DG.Tweening;
using Alrelix;
using Spine.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

public class CatScript : MonoBehaviour
{
	private SkeletonAnimation m_SkeletonAnimation;

	/// <summary>
	/// Fixed local positions for this object, used only by the non-map Action path; direction true
	/// starts at m_StartPosition.
	/// </summary>
	private Vector2 m_StartPosition = new Vector2(4.76f, 1.65f);
	private Vector2 m_FinishPosition = new Vector2(-4.33f, 0.45f);

	public bool isMap;
	public Transform m_Start;
	public Transform m_Finish;

	/// <summary>
	/// Range passed to Random.Range for each leg: the wait after an Action leg, or the DOLocalMove
	/// duration of a StartMove leg; 15 to 15.5 gives a leg of 15.0 to 15.5 seconds.
	/// </summary>
	public float m_MinTimer = 15.0f;
	public float m_MaxTimer = 15.50f;

	private float m_Speed = 0.5f;

	private void OnEnable()
	{
		if (m_SkeletonAnimation == null)
		{
			m_SkeletonAnimation = gameObject.transform.FindChild("Cat").GetComponent<SkeletonAnimation>();
		}

		if (m_SkeletonAnimation.state == null)
		{
			m_SkeletonAnimation.Initialize(false);
		}

		// Clearing old coroutines and tweens means a re-enable does not run two cycles at once on
		// the same skeleton, and the cycle restarts in the gold direction.
		StopAllCoroutines();
		m_SkeletonAnimation.transform.DOKill();

		if (!isMap)
		{
			StartCoroutine(Action(Random.Range(m_MinTimer, m_MaxTimer), true));
		}
		else
		{
			StartMove(true);
		}
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}

	private IEnumerator Action(float timer, bool direction)
	{
		// The skeleton stays hidden across the jump to the new position and is shown again 0.4
		// seconds later, after the new animation and facing are set.
		m_SkeletonAnimation.gameObject.SetActive( false );
		yield return new WaitForSeconds(0.2f);

		if (direction)
		{
			this.transform.localPosition = m_StartPosition;

			gameObject.transform.FollowPath("Cat1", m_Speed, FollowType.Once, FollowDirection.Forward)
				.SetLookForward(true);

			m_SkeletonAnimation.transform.localRotation = Quaternion.Euler(new Vector3(0,0,-90.0f));

			m_SkeletonAnimation.state.SetAnimation(0, "WalkWithGold", true);
			m_SkeletonAnimation.Skeleton.flipX = true;
		}
		else
		{
			this.transform.localPosition = m_FinishPosition;

			gameObject.transform.FollowPath("Cat2", m_Speed, FollowType.Once, FollowDirection.Forward)
				.SetLookForward(true);

			m_SkeletonAnimation.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90.0f));
			m_SkeletonAnimation.state.SetAnimation(0, "WalkWithoutGold", true);
			m_SkeletonAnimation.Skeleton.flipX = false;
		}

		yield return new WaitForSeconds( 0.2f );
		m_SkeletonAnimation.gameObject.SetActive( true );
		yield return new WaitForSeconds( timer );

		// Each leg starts the next, so gold and no-gold legs alternate until OnDisable stops
		// coroutines.
		StartCoroutine(Action(Random.Range(m_MinTimer, m_MaxTimer), !direction));
	}

	private void StartMove(bool direction)
	{
		if (direction)
		{
			m_SkeletonAnimation.state.SetAnimation(0, "WalkWithGold", true);
			// Facing comes from the sign of the x scale; Mathf.Abs keeps the magnitude, so
			// repeated legs never change the child's size.
			m_SkeletonAnimation.transform.localScale = new Vector3(-Mathf.Abs(m_SkeletonAnimation.transform.localScale.x),
				m_SkeletonAnimation.transform.localScale.y, m_SkeletonAnimation.transform.localScale.z);
			m_SkeletonAnimation.transform.localPosition = m_Start.localPosition;
			m_SkeletonAnimation.transform.DOLocalMove(m_Finish.localPosition, Random.Range(m_MinTimer, m_MaxTimer))
				.SetEase( Ease.Linear )
				.OnComplete(() => { StartMove(!direction); });
		}
		else
		{
			m_SkeletonAnimation.state.SetAnimation(0, "WalkWithoutGold", true);
			m_SkeletonAnimation.transform.localScale = new Vector3(Mathf.Abs(m_SkeletonAnimation.transform.localScale.x),
				m_SkeletonAnimation.transform.localScale.y, m_SkeletonAnimation.transform.localScale.z);
			m_SkeletonAnimation.transform.localPosition = m_Finish.localPosition;
			m_SkeletonAnimation.transform.DOLocalMove(m_Start.localPosition, Random.Range(m_MinTimer, m_MaxTimer))
				.SetEase(Ease.Linear)
				.OnComplete(() => { StartMove(!direction); });
		}
	}
}
