/*
 * Background cloud that loops forever. It waits a random 0–10 s, jumps to x = 10 at a random
 * height from 3.1 to 5, and glides linearly to x = -10 at another random height. On completion it
 * schedules the next pass.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class CloudScript : MonoBehaviour
{
		private float m_StartX = 10;
		private float m_FinishX = -10;
		private float m_MinTimer = 0;
		private float m_MinY = 3.1f;
		private float m_MaxY = 5;

		/// <summary>
		/// These are used as the tween duration in seconds, so a higher value means a slower cloud.
		/// </summary>
		private float m_MinSpeed = 20;
		private float m_MaxSpeed = 40;

		private float m_MaxTimer = 10;

		void Start ()
		{
				StartCoroutine (Action (Random.Range (m_MinTimer, m_MaxTimer)));
		}

		IEnumerator Action (float timer)
		{
				yield return new WaitForSeconds (timer);
				gameObject.transform.localPosition = new Vector3 (m_StartX, Random.Range (m_MinY, m_MaxY), 0);
				gameObject.transform.DOLocalMove (new Vector3 (m_FinishX, Random.Range (m_MinY, m_MaxY), 0), Random.Range (m_MinSpeed, m_MaxSpeed)).SetEase (Ease.Linear).OnComplete (delegate {
						// Restarting the coroutine from OnComplete chains passes one after another
						// without overlap.
						StartCoroutine (Action (Random.Range (m_MinTimer, m_MaxTimer)));
				});				
		}
}
