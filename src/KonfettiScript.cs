/*
 * Flashes a confetti sprite in a loop: starting at zero scale, it waits a random time, takes a
 * random color from DataScript's palette, grows to a random scale over 0.4 seconds, shrinks back
 * over 0.4 seconds and schedules the next flash.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class KonfettiScript : MonoBehaviour {
	SpriteRenderer m_SpriteRenderer;

	// Use this for initialization
	void Start () 
	{
		m_SpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		gameObject.transform.localScale = Vector2.zero;
		StartCoroutine(Flash(Random.Range(minTimer, maxTimer)));
	}

	float maxTimer = 7f;
	float spin;
	float flashScale;
	/// <summary>
	/// Left at 0, so each wait is between 0 and maxTimer (7) seconds.
	/// </summary>
	float minTimer;

	IEnumerator Flash(float timer)
	{
		yield return new WaitForSeconds(timer);
		m_SpriteRenderer.enabled = true;
		color = DataScript.Instance.m_KonfettiColorss [Random.Range(0, DataScript.Instance.m_KonfettiColorss.Length)];
		m_SpriteRenderer.color = color;
		color.a = 1f;
		// Randomized here but not read by any shown code.
		spin = Random.Range(0.2f, 0.8f);
		flashScale = Random.Range(0.4f, 1.1f);

		gameObject.transform.DOScale(flashScale, 0.4f).OnComplete(() =>
		{
				gameObject.transform.DOScale(0f, 0.4f).OnComplete(() =>
					{
						StartCoroutine(Flash(Random.Range(minTimer, maxTimer)));
					});
		});
	}

	Color color;
}
