/*
 * Replays the skeleton's one-shot Idle animation every 7 to 10 seconds, with an extra random 0 to
 * 5 second delay only before the first play after each enable, which staggers copies enabled
 * together.
 */
using System.Collections;
using Spine.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

public class CrystalScript : MonoBehaviour
{
	private SkeletonAnimation m_SkeletonAnimation;
	private bool isFirst;

	private void OnEnable()
	{
		isFirst = true;
		m_SkeletonAnimation = gameObject.GetComponent<SkeletonAnimation>();
		StartCoroutine(Play(Random.Range(7f, 10f)));
	}

	private IEnumerator Play(float timer)
	{
		if (isFirst)
		{
			yield return new WaitForSeconds(Random.Range(0f, 5f));
		}

		isFirst = false;

		m_SkeletonAnimation.state.SetAnimation(0, "Idle", false);

		yield return new WaitForSeconds(timer);

		// The next play is scheduled only while this object and its parent are both active.
		if (gameObject.activeSelf && gameObject.transform.parent.gameObject.activeSelf)
		{
            StartCoroutine(Play(Random.Range(7f, 10f)));
		}
	}
}
