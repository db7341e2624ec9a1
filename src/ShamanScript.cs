/*
 * Walks a dog skeleton between m_StartPosition and m_FinishPosition using a stage number read in
 * FixedUpdate. Action waits a random time, calls FollowPathToPoint toward the finish and sets
 * stage 1. At the finish, Idle3 plays three times, then OnEnd sends the dog back in stage 2. At
 * the start, Idle1 plays, and its end schedules the next Action. In stage 3, FixedUpdate does
 * nothing.
 */
using System.Collections;
using DG.Tweening;
using Alrelix;
using Spine;
using Spine.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

public class ShamanScript : MonoBehaviour
{
	private SkeletonAnimation m_SkeletonAnimation;
	public Transform m_StartPosition;
	public Transform m_FinishPosition;

	public bool isMap;

	private int stage;
	private int count;

	/// <summary>
	/// Position from the previous FixedUpdate; it is null after each new path, so the first step
	/// makes no facing change.
	/// </summary>
	private Vector2? prevPosition = null;
	private bool isChange;

	public float m_MinTimer = 5.0f;
	public float m_MaxTimer = 15.50f;

	private float m_Speed = 0.5f;

	private void OnEnable()
	{
		if (m_SkeletonAnimation == null)
		{
			m_SkeletonAnimation = gameObject.transform.FindChild("Dog").GetComponent<SkeletonAnimation>();
		}

		if (m_SkeletonAnimation.state == null)
		{
			m_SkeletonAnimation.Initialize(false);
		}

		stage = 1;
		m_SkeletonAnimation.state.End += OnEnd;
		m_SkeletonAnimation.state.SetAnimation(0, "Walk", false);
		StartCoroutine(Action(Random.Range(m_MinTimer, m_MaxTimer)));
	}

	private void OnDisable()
	{
		m_SkeletonAnimation.state.End -= OnEnd;
	}

	private void OnEnd(TrackEntry trackEntry)
	{
		if (trackEntry.animation.name == "Idle3")
		{
			// Arrival sets count to 0 and plays Idle3; the first two ends bring count to 1 and 2
			// and replay it, and the third end reaches 3 and starts the walk back, so Idle3 plays
			// three times.
			count++;

			if (count < 3)
			{
				m_SkeletonAnimation.state.SetAnimation(0, "Idle3", false);
			}
			else
			{
				transform
					.localScale = new Vector3(1,
					1, 1);
				prevPosition = null;
				transform.FollowPathToPoint("Dog2", m_StartPosition.position, m_Speed);
				stage = 2;
				isChange = false;
				m_SkeletonAnimation.state.SetAnimation(0, "Walk", true);
			}
		}
		else if (trackEntry.animation.name == "Idle1")
		{
			StartCoroutine(Action(Random.Range(m_MinTimer, m_MaxTimer)));
		}
	}

	private IEnumerator Action(float timer)
	{
		yield return new WaitForSeconds( timer );
		transform.position = m_StartPosition.position;
		transform
					.localScale = new Vector3(-1,
						1, 1);
		prevPosition = null;
		transform.FollowPathToPoint("Dog1", m_FinishPosition.position, m_Speed);
		stage = 1;
		isChange = false;
		m_SkeletonAnimation.state.SetAnimation(0, "Walk", true);
	}

	private void FixedUpdate()
	{
		switch (stage)
		{
			case 1:
			{
					if (prevPosition != null)
					{
						// Facing follows horizontal motion: moving left gives x scale -1, moving
						// right gives 1, and a step with no x change keeps the last value.
						if (prevPosition.Value.x > transform.position.x)
						{
							transform
								.localScale = new Vector3(-1,
									1, 1);
						}
						else if (prevPosition.Value.x < transform.position.x)
						{
							if (!isChange)
							{
								isChange = true;
								// The first rightward step of a leg sets the sorting order once,
								// to 5 on this leg and to 1 on the return; isChange is cleared
								// whenever a new path starts.
								m_SkeletonAnimation.GetComponent<Renderer>().sortingOrder = 5;
							}
							
							transform
								.localScale = new Vector3(1,
									1, 1);
						}
					}

					prevPosition = transform.position;

					// Arrival means within a squared distance of 0.2, about 0.45 units.
					if ((transform.position - m_FinishPosition.position).sqrMagnitude < 0.2f)
				{
					count = 0;
					m_SkeletonAnimation.state.SetAnimation(0, "Idle3", false);
					stage = 3;
				}

				break;
			}

			case 2:
			{
					if (prevPosition != null)
					{
						if (prevPosition.Value.x > transform.position.x)
						{
							transform
								.localScale = new Vector3(-1,
									1, 1);
						}
						else if (prevPosition.Value.x < transform.position.x)
						{
							if (!isChange)
							{
								isChange = true;
								m_SkeletonAnimation.GetComponent<Renderer>().sortingOrder = 1;
							}

							transform
								.localScale = new Vector3(1,
									1, 1);
						}
					}

					prevPosition = transform.position;

					if ((transform.position - m_StartPosition.position).sqrMagnitude < 0.2f)
				{
					m_SkeletonAnimation.state.SetAnimation(0, "Idle1", false);
					stage = 3;
				}

				break;
			}
		}
	}
}
