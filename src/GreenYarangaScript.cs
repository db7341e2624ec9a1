/*
 * Runs a looping scene between two Spine skeletons: both idle, then after 8–15 seconds both play
 * Walk or WalkForFish. Spine events on the walking skeleton switch its sorting order between
 * m_Order1 and m_Order2, so it draws in front of or behind the other skeleton. When Walk ends it
 * idles for 7 seconds and then walks back. When WalkBack or WalkForFish ends, both return to idle
 * and the timer starts again. The handlers are added in OnEnable and removed in OnDisable, so
 * re-enabling does not register them twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class GreenYarangaScript : MonoBehaviour
{
	public int m_Order1;
	public int m_Order2 = -2;
	public SkeletonAnimation m_Yaranga;
	public SkeletonAnimation m_Peppa;
	public float m_MinTimer = 8f;
	public float m_MaxTimer = 15f;

	void OnEnable ()
	{
		if(m_Peppa == null || m_Peppa.state == null || m_Yaranga == null || m_Yaranga.state == null)
			return;
		
		m_Peppa.state.Event += OnEvent;
		m_Peppa.state.End += OnEnd;

		// Resets draw order and position so each enable starts from the inside state.
		m_Peppa.gameObject.GetComponent<MeshRenderer>().sortingOrder = m_Order2;
		m_Peppa.transform.localPosition = Vector2.zero;
		m_Yaranga.state.SetAnimation(0, "Idle", false);
		m_Peppa.state.SetAnimation(0, "Idle1", false);
		StartCoroutine(StartAnimation(Random.Range(m_MinTimer, m_MaxTimer)));
	}

	void OnDisable ()
	{
		StopAllCoroutines();
		if(m_Peppa == null || m_Peppa.state == null)
			return;

		m_Peppa.state.ClearTrack(0);
		m_Peppa.state.Event -= OnEvent;
		m_Peppa.state.End -= OnEnd;
	}

	IEnumerator StartAnimation (float timer)
	{
		yield return new WaitForSeconds(timer);

		// Picks either walk sequence with roughly equal chance.
		if(Random.value > 0.5)
		{
			m_Peppa.state.SetAnimation(0, "Walk", false);
			m_Yaranga.state.SetAnimation(0, "Walk", false);
		}
		else
		{
			m_Peppa.state.SetAnimation(0, "WalkForFish", false);
			m_Yaranga.state.SetAnimation(0, "WalkForFish", false);
		}
	}

	/// <summary>
	/// Walk only switches to m_Order1 and WalkBack only to m_Order2, while WalkForFish handles both
	/// events within a single animation.
	/// </summary>
	void OnEvent (Spine.TrackEntry entry, Spine.Event e)
	{
		if(entry.animation.name == "Walk" && e.data.name == "ChangeOrderInsideOut")
		 	m_Peppa.gameObject.GetComponent<MeshRenderer>().sortingOrder = m_Order1;
		else if(entry.animation.name == "WalkBack" && e.data.name == "ChangeOrderInsideIn")
			m_Peppa.gameObject.GetComponent<MeshRenderer>().sortingOrder = m_Order2;
		else if(entry.animation.name == "WalkForFish" && e.data.name == "ChangeOrderInsideOut")
			m_Peppa.gameObject.GetComponent<MeshRenderer>().sortingOrder = m_Order1;
		else if(entry.animation.name == "WalkForFish" && e.data.name == "ChangeOrderInsideIn")
			m_Peppa.gameObject.GetComponent<MeshRenderer>().sortingOrder = m_Order2;
	}

	void OnEnd (Spine.TrackEntry entry)
	{
		if(entry.animation.name == "Walk")
		{
			// Unity cannot start a coroutine on an inactive object, so the loop continues only
			// while both this object and its parent are active.
			if(gameObject.transform.parent.gameObject.activeInHierarchy && gameObject.activeInHierarchy)
				StartCoroutine(Idle());
		}
		else if(entry.animation.name == "WalkBack" || entry.animation.name == "WalkForFish")
		{
			m_Yaranga.state.SetAnimation(0, "Idle", false);
			m_Peppa.state.SetAnimation(0, "Idle1", false);
			if(gameObject.transform.parent.gameObject.activeInHierarchy && gameObject.activeInHierarchy)
				StartCoroutine(StartAnimation(Random.Range(m_MinTimer, m_MaxTimer)));
			else
				Debug.Log("-");
		}
	}

	IEnumerator Idle ()
	{
		m_Peppa.state.SetAnimation(0, "Idle2", true);
		yield return new WaitForSeconds(7f);

		m_Peppa.state.SetAnimation(0, "WalkBack", false);
		m_Yaranga.state.SetAnimation(0, "WalkBack", false);
	}
}
