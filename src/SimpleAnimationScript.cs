/*
 * Plays OnClick on the skeleton every m_MinTimer to m_MaxTimer seconds from a self-restarting
 * coroutine, and the End handler returns it to Idle when OnClick finishes.
 */
using System.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

public class SimpleAnimationScript : MonoBehaviour
{
	private SkeletonAnimation m_SkeletonAnimation;
	public float m_MinTimer = 3.0f;
	public float m_MaxTimer = 8.0f;

	private void OnEnable()
	{
		m_SkeletonAnimation = gameObject.GetComponent<SkeletonAnimation>();

        // If the state is not yet initialised, no handler or coroutine is started, and the object
        // stays static until it is enabled again.
        if (m_SkeletonAnimation == null || m_SkeletonAnimation.state == null)
        {
            return;
        }

        m_SkeletonAnimation.state.SetAnimation(0, "Idle", false);
		m_SkeletonAnimation.state.End += OnEnd;

		StartCoroutine(Play(Random.Range(m_MinTimer, m_MaxTimer)));
	}

	private void OnDisable()
	{ 
		StopAllCoroutines();
        if (m_SkeletonAnimation == null || m_SkeletonAnimation.state == null)
        {
            return;
        }

        m_SkeletonAnimation.state.End -= OnEnd;
	}

	private IEnumerator Play(float timer)
	{
		yield return new WaitForSeconds(timer);
		m_SkeletonAnimation.state.SetAnimation(0, "OnClick", false);
		// The next wait begins as OnClick starts, not when it ends, so the interval includes the
		// clip's own length.
		StartCoroutine( Play( Random.Range( m_MinTimer, m_MaxTimer) ));
	}

	private void OnEnd(TrackEntry trackEntry)
	{
		if (trackEntry.animation.name == "OnClick")
		{
			m_SkeletonAnimation.state.SetAnimation(0, "Idle", false);
		}
	}
}
