/*
 * Runs a looping scene between a cat skeleton and a yaranga skeleton. After 5–8 seconds the cat
 * walks out while the yaranga plays WackOpening. A ChangeOrder event during Walk raises the cat's
 * sorting order to m_Order1, and the same event during WalkBack lowers it to m_Order2. When Walk
 * ends, the cat idles 5 seconds, then walks back while the yaranga plays WalkBackOpening. When
 * WalkBack ends, both reset to idle and the timer restarts. Handlers are paired between OnEnable
 * and OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class RedYarangaScript : MonoBehaviour
{
	public int m_Order1;
	public int m_Order2 = -2;
	public SkeletonAnimation m_Yaranga;
	public SkeletonAnimation m_Cat;
	public float m_MinTimer = 5f;
	public float m_MaxTimer = 8f;

	void OnEnable ()
	{
		if(m_Cat == null || m_Cat.state == null || m_Yaranga == null || m_Yaranga.state == null)
			return;
		
		m_Cat.state.Event += OnEvent;
		m_Cat.state.End += OnEnd;
		m_Yaranga.state.SetAnimation(0, "Idle", false);
		m_Cat.state.SetAnimation(0, "Idle1", false);

		// Resets the cat's position and sorting order so each enable starts from the inside state.
		m_Cat.transform.localPosition = Vector2.zero;
		m_Cat.gameObject.GetComponent<MeshRenderer>().sortingOrder = m_Order2;
		StartCoroutine(StartAnimation(Random.Range(m_MinTimer, m_MaxTimer)));
	}

	void OnDisable ()
	{
		if(m_Cat == null || m_Cat.state == null)
			return;

		m_Cat.state.ClearTrack(0);
		StopAllCoroutines();
		m_Cat.state.Event -= OnEvent;
		m_Cat.state.End -= OnEnd;
	}

	IEnumerator StartAnimation (float timer)
	{
		yield return new WaitForSeconds(timer);
		m_Cat.state.SetAnimation(0, "Walk", false);
		m_Yaranga.state.SetAnimation(0, "WackOpening", false);
	}

	void OnEvent (Spine.TrackEntry entry, Spine.Event e)
	{
		if(entry.animation.name == "Walk" && e.data.name == "ChangeOrder")
		 	m_Cat.gameObject.GetComponent<MeshRenderer>().sortingOrder = m_Order1;
		else if(entry.animation.name == "WalkBack" && e.data.name == "ChangeOrder")
		 	m_Cat.gameObject.GetComponent<MeshRenderer>().sortingOrder = m_Order2;
	}

	void OnEnd (Spine.TrackEntry entry)
	{
		if(entry.animation.name == "Walk")
		{
			// Unity cannot start a coroutine on an inactive object, so the loop continues only
			// while this object and its parent are both active.
			if(gameObject.transform.parent.gameObject.activeInHierarchy && gameObject.activeInHierarchy)
				StartCoroutine(Idle());
		}
		else if(entry.animation.name == "WalkBack")
		{
			m_Yaranga.state.SetAnimation(0, "Idle", false);
			m_Cat.state.SetAnimation(0, "Idle1", false);
			if(gameObject.transform.parent.gameObject.activeInHierarchy && gameObject.activeInHierarchy)
				StartCoroutine(StartAnimation(Random.Range(m_MinTimer, m_MaxTimer)));
		}
	}

	IEnumerator Idle ()
	{
		m_Cat.state.SetAnimation(0, "Idle2", true);
		yield return new WaitForSeconds(5f);
		m_Cat.state.SetAnimation(0, "WalkBack", false);
		m_Yaranga.state.SetAnimation(0, "WalkBackOpening", false);
	}
}
