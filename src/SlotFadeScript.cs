/*
 * Pulses the alpha of all Spine skeleton slots by tweening a child "point" along world x between 0
 * and 1 in 0.4-second legs. Each frame, Update copies that x into every slot's color alpha, and
 * the coroutine restarts itself with the direction flipped.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using DG.Tweening;
using Spine;

public class SlotFadeScript : MonoBehaviour {

	private SkeletonAnimation m_SkeletonAnimation;
	private Slot[] m_Slots;

	private Transform m_Point;

	void Start () {
		m_SkeletonAnimation = gameObject.GetComponent<SkeletonAnimation>();
		m_Slots = m_SkeletonAnimation.skeleton.Slots.Items;
		Debug.Log(m_Slots.Length);
		m_Point = gameObject.transform.FindChild("point");
		StartCoroutine(DoFade(true));
		
	}

	IEnumerator DoFade(bool fadeOut){
		if(fadeOut){
			for (int i = 0; i < m_Slots.Length; i++) {
				m_Point.DOMoveX(0f, 0.4f).SetEase(Ease.Linear);
			}
		}
		else{
			for (int i = 0; i < m_Slots.Length; i++) {
				m_Point.DOMoveX(1f, 0.4f).SetEase(Ease.Linear);
			}
		}
		// Waits for the leg to finish before starting the opposite one, so x keeps swinging
		// between 0 and 1.
		yield return new WaitForSeconds(0.4f);
		StartCoroutine(DoFade(!fadeOut));
	}

	// Update is called once per frame
	void Update () {
		for (int i = 0; i < m_Slots.Length; i++) {
			// The alpha is the point's world x, so it only stays in range while the tweens hold x
			// between 0 and 1.
			m_Slots[i].SetColor( new Color( 1f, 1f, 1f, m_Point.position.x ));
		}
	}

	
}
