/*
 * Turns a carousel of bicycles about the Y axis in 60-degree steps, tracking the front bicycle in
 * m_NowIndex and its ring neighbours in m_Left and m_Right. ToLeft and ToRight each start one
 * step, refusing calls until the current rotation ends, and pick the front bicycle in DataScript
 * when the current level has unlocked it. Start restores the saved bicycle's angle and, for a new
 * bicycle, steps toward it, plays particles and has GarageController show it finished. Rotate
 * steps back to bicycle 0 for the tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SphereScript : MonoBehaviour {
	public static SphereScript instance;
	/// <summary>
	/// Local Y of the front bicycle; the others sit at 0.
	/// </summary>
	const float first_plan_pos = -1f;
	/// <summary>
	/// Each 60-degree step takes 360 / 360 = 1 second.
	/// </summary>
	float m_RotationSpeed = 360f;
	public Bicycle[] m_Bicycles;
	float angle;
	public int m_NowIndex;
	int m_Left, m_Right;
	public ParticleSystem m_ParticleSystem;
	bool isCompliteMovementPlatform = true;
	bool isRightClick;

    // Use this for initialization
    void Start () 
	{
		instance = this;
		m_NowIndex = DataScript.Instance.m_BicycleSkinID;
		if ( m_NowIndex == 0 )
		{
			m_Left = m_Bicycles.Length - 1;
			m_Right = m_NowIndex + 1;
		}
		else if ( m_NowIndex == m_Bicycles.Length - 1 )
		{
			m_Right = 0;
			m_Left = m_NowIndex - 1;
		}
		else
		{
			m_Left = m_NowIndex - 1;
			m_Right = m_NowIndex + 1;
		}

		// Bicycle 2 starts at 120 degrees; the brief tween snaps the carousel there.
		angle = m_NowIndex * 60;
		gameObject.transform.DOLocalRotate(new Vector3(0f, angle, 0f), 0.05f).SetEase(Ease.Linear).OnComplete(() =>
		{ });

		for ( int i = 0; i < m_Bicycles.Length; ++i )
		{
			if ( i != m_NowIndex )
			{
				m_Bicycles [i].gameObject.transform.localScale = Vector3.one * 0.6f;
				m_Bicycles [i].gameObject.transform.localPosition = new Vector3(m_Bicycles [i].gameObject.transform.localPosition.x, 0f, m_Bicycles [i].gameObject.transform.localPosition.z);
			}
			else
			{
				m_Bicycles [i].gameObject.transform.localScale = Vector3.one;
				m_Bicycles [i].gameObject.transform.localPosition = new Vector3(m_Bicycles [i].gameObject.transform.localPosition.x, first_plan_pos, m_Bicycles [i].gameObject.transform.localPosition.z);
			}
		}

		if(DataScript.Instance.isNewBicycle)
		{
			AudioController.PlaySound("hp-29", AudioController.StreamGroup.FX, 1f, false, 1f);
            // Seven levels per bicycle, so level 14 targets bicycle 2.
            int targetIndex = DataScript.Instance.m_CurrentLevel / 7;
			int currentIndex = DataScript.Instance.m_BicycleSkinID;
			// Far targets go the short way round by wrapping left: from 0 to 5 the gap of 5
			// exceeds 3, so ToLeft is used.
			if(targetIndex - currentIndex > 3)
			{
				StartCoroutine(Rotation(targetIndex, true));
			}
			else
			{
				StartCoroutine(Rotation(targetIndex, false));
			}
		}
		
	}

	/// <summary>
	/// From index 2 the gap 2 is under 3, so it steps left twice; from 4 it steps right and wraps
	/// to 0.
	/// </summary>
	public void Rotate()
	{
		int targetIndex = 0;
		int currentIndex = m_NowIndex;
		bool direction = false;
		if(currentIndex - targetIndex < 3)
		{
			direction = true;
		}
		else
		{
			direction = false;
		}
		StartCoroutine(RotationToStart(targetIndex, direction));
	}

	/// <summary>
	/// Polls every 0.2 seconds and starts a step only once the previous one has finished.
	/// </summary>
	IEnumerator RotationToStart(int index, bool direction)
	{
		while(m_NowIndex != index)
		{
			yield return new WaitForSeconds(0.2f);
			if(isCompliteMovementPlatform)
			{
				if(direction)
				{
					ToLeft(false);
				}
				else
				{
					ToRight(false);
				}
			}
		}
	}

	IEnumerator Rotation(int index, bool direction)
	{
		Debug.Log(index);
		// Stops on DataScript's skin ID, not m_NowIndex, so it depends on ToLeft or ToRight
		// passing the unlock check and calling SetBicycle.
		while(DataScript.Instance.m_BicycleSkinID != index)
		{
			yield return new WaitForSeconds(0.2f);
			if(isCompliteMovementPlatform)
			{
				if(direction)
				{
					ToLeft(false);
				}
				else
				{
					ToRight(false);
				}
			}
		}
		DataScript.Instance.SetNewBicycle();
		// Waits for the last step to finish before the particle burst.
		while(!isCompliteMovementPlatform)
		{
			yield return new WaitForSeconds(0.1f);
		}
		m_ParticleSystem.loop = true;
		m_ParticleSystem.Play();

		yield return new WaitForSeconds(0.4f);
		GarageController.Instance.ViewNewBicycle();
		yield return new WaitForSeconds(0.2f);
		// Turning loop off after 0.6 seconds lets the effect end after its current cycle.
		m_ParticleSystem.loop = false;
	}

	/// <summary>
	/// Spins one full turn in 1 second, resets to zero and recurses, so it runs until its tweens
	/// are killed.
	/// </summary>
	void Rotation()
	{
		gameObject.transform.DOLocalRotate(new Vector3(0f, -359f, 0f), 360f / m_RotationSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear).OnComplete(() => {
			gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
			Rotation();
		} );
	}

	public void ToLeft(bool isPlayClick)
	{
		if(isCompliteMovementPlatform)
		{
            if(isPlayClick)
            {
                DataScript.Instance.PlayOnCLick();
            }
			isCompliteMovementPlatform = false;
			// Wraps from the first bicycle to the last; with six bicycles at index 0 the new front
			// is 5, left 4, right 0.
			if(m_NowIndex == 0)
			{
				m_NowIndex = m_Bicycles.Length - 1;
				m_Right = 0;
				m_Left = m_NowIndex - 1;
			}
			else
			{
				m_Right = m_NowIndex;
				m_NowIndex--;
				m_Left = m_NowIndex == 0 ? m_Bicycles.Length - 1 : m_NowIndex - 1;
			}
			m_Bicycles[m_NowIndex].Change(1f, first_plan_pos, 360f / m_RotationSpeed, 50);
			m_Bicycles[m_Right].Change(0.6f, 0f, 360f / m_RotationSpeed, 1);
			m_Bicycles[m_Left].Change(0.6f, 0f, 360f / m_RotationSpeed, 1);
			// Steps are exact multiples of 60, so the comparison hits ±360 and keeps the angle
			// within one turn.
			angle -= 60f;
			if(angle == 360 || angle == -360)
			{
				angle = 0f;
			}
			gameObject.transform.DOLocalRotate(new Vector3(0f, angle, 0f), 360f / m_RotationSpeed, RotateMode.Fast).SetEase(Ease.Linear).OnComplete(() =>
			{
				isCompliteMovementPlatform = true;
			});
			// A bicycle is selectable only once level / 7 reaches its index and no garage platform
			// is sliding.
			if(DataScript.Instance.m_CurrentLevel / 7 >= m_NowIndex)
			{
				if(GarageController.Instance.isCompliteMovementPlatform)
				{
					DataScript.Instance.SetBicycle(m_NowIndex);
				}
			}
		}
	}

	public void ToRight(bool isPlayClick)
	{
        // On the first tutorial call only, every tween is killed, before this step starts its own,
        // and the prompt moves to the color button with a new voice line.
        if (DataScript.Instance.isTutorial && !isRightClick)
        {
            GarageController.Instance.KillAllTween();
            isRightClick = true;
            AudioController.StopSound(AudioController.StreamGroup.VOICE);
            TutorialScript.Instance.Init(GarageController.Instance.m_ColorButton.transform.position, 5, "Tap");
            AudioController.PlaySound("hp-12", AudioController.StreamGroup.VOICE, 1f, false, 1f);
        }
		if(isCompliteMovementPlatform)
		{
            if (isPlayClick)
            {
                DataScript.Instance.PlayOnCLick();
            }
			isCompliteMovementPlatform = false;
			// Wraps from the last bicycle to the first; otherwise the old front becomes the left
			// neighbour.
			if(m_NowIndex == m_Bicycles.Length - 1)
			{
				m_NowIndex = 0;
				m_Right = m_NowIndex + 1;
				m_Left = m_Bicycles.Length - 1;
			}
			else
			{
				m_Left = m_NowIndex;
				m_NowIndex++;
				m_Right = m_NowIndex == m_Bicycles.Length - 1 ? 0 : m_NowIndex + 1;
			}
			m_Bicycles[m_NowIndex].Change(1f, first_plan_pos, 360f / m_RotationSpeed, 50);
			m_Bicycles[m_Right].Change(0.6f, 0f, 360f / m_RotationSpeed, 1);
			m_Bicycles[m_Left].Change(0.6f, 0f, 360f / m_RotationSpeed, 1);
			angle += 60f;
			if(angle == 360 || angle == -360)
			{
				angle = 0f;
			}
			gameObject.transform.DOLocalRotate(new Vector3(0f, angle, 0f), 360f / m_RotationSpeed, RotateMode.Fast).SetEase(Ease.Linear).OnComplete(() =>
			{
				isCompliteMovementPlatform = true;
			});
			if(DataScript.Instance.m_CurrentLevel / 7 >= m_NowIndex)
			{
				if(GarageController.Instance.isCompliteMovementPlatform)
				{
					DataScript.Instance.SetBicycle(m_NowIndex);
				}
			}
		}
	}
}
