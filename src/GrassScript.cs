/*
 * Keeps the grass skeleton on a looping Idle and, after a random 3 to 7 second wait, plays Wind
 * once. The End handler sees Wind finish, returns to Idle and schedules the next Wind, so the
 * coroutine and the handler drive each other.
 */
using System.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

public class GrassScript : MonoBehaviour
{
	private SkeletonAnimation m_SkeletonAnimation;

	private float minTimer = 3.0f;
	private float maxTimer = 7.0f;

	private void OnEnable()
	{
		m_SkeletonAnimation = gameObject.GetComponent<SkeletonAnimation>();
		
	    // Without an initialised state, nothing is subscribed or started and the grass stays
	    // still.
	    if (m_SkeletonAnimation == null || m_SkeletonAnimation.state == null)
	    {
	        return;
	    }

	    m_SkeletonAnimation.state.SetAnimation(0, "Idle", true);
		m_SkeletonAnimation.state.End += OnEnd;

		StartCoroutine(Animation(Random.Range(minTimer, maxTimer)));
	}

	private void OnDisable()
	{
	    if (m_SkeletonAnimation != null && m_SkeletonAnimation.state != null)
	    {
            m_SkeletonAnimation.state.End -= OnEnd;
        }
	}

	private IEnumerator Animation(float timer)
	{
		yield return new WaitForSeconds(timer);
		m_SkeletonAnimation.state.SetAnimation(0, "Wind", false);
	}

	private void OnEnd(TrackEntry trackEntry)
	{
		if (trackEntry.animation.name == "Wind")
		{
			m_SkeletonAnimation.state.SetAnimation(0, "Idle", true);
			StartCoroutine(Animation(Random.Range(minTimer, maxTimer)));
		}
	}
}
