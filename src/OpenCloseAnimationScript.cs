/*
 * Alternates a chest between opening and closing. The Play coroutine waits a random m_MinTimer to
 * m_MaxTimer seconds, plays ChestOpening or ChestClosing, and restarts itself with the direction
 * flipped. When either transition ends, OnEnd switches to the matching still pose, ChestOpened or
 * ChestClosed. The first transition after each enable is an opening.
 */
using System.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

public class OpenCloseAnimationScript : MonoBehaviour
{
	private SkeletonAnimation m_SkeletonAnimation;

	public float m_MinTimer = 3.0f;
	public float m_MaxTimer = 10.0f;

	private bool isDown;
	private bool isOpen;

	private void OnEnable()
	{
		m_SkeletonAnimation = gameObject.GetComponent<SkeletonAnimation>();

        if (m_SkeletonAnimation == null)
        {
            return;
        }
        // The state is null before the skeleton has initialised, and the handler below needs it.
        if (m_SkeletonAnimation.state == null)
        {
            m_SkeletonAnimation.Initialize(false);
        }

        m_SkeletonAnimation.state.End += OnEnd;

		StartCoroutine(Play( Random.Range(m_MinTimer, m_MaxTimer), true ));
	}

	private void OnDisable()
	{
		// Stopping coroutines ends the self-restarting Play chain; the next enable starts a fresh
		// one from the opening direction.
		StopAllCoroutines();
		if (m_SkeletonAnimation != null)
		{
			m_SkeletonAnimation.state.End -= OnEnd;
		}
	}

	private void OnEnd(TrackEntry trackEntry)
	{
		if (trackEntry.animation.name == "ChestClosing")
		{
			m_SkeletonAnimation.state.SetAnimation(0, "ChestClosed", false);
			isDown = false;
		}
		else if (trackEntry.animation.name == "ChestOpening")
		{
			m_SkeletonAnimation.state.SetAnimation(0, "ChestOpened", false);
			isDown = false;
		}
	}

	private IEnumerator Play(float timer, bool direction)
	{
		yield return new WaitForSeconds(timer);

		if (direction)
		{
			m_SkeletonAnimation.state.SetAnimation(0, "ChestOpening", false);
		}
		else
		{
			m_SkeletonAnimation.state.SetAnimation(0, "ChestClosing", false);
		}

		StartCoroutine( Play( Random.Range( m_MinTimer, m_MaxTimer ), !direction ));
	}
}
