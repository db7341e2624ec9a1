/*
 * Builds the garage scene and drives its platform slides, color panel and hand-off to gameplay. On
 * Start it skins every bicycle from DataScript, works out from the current level which bicycle is
 * being built and how many of its parts are done, and shows finished bicycles in place of their
 * part displays. Platforms slide in a ring with DOTween, and isCompliteMovementPlatform refuses a
 * new slide until the outgoing one ends. The color panel moves to local Y 3.85 and back to 6.7,
 * either on a second call or after five idle seconds. Play stores the bicycle ID for the next run
 * in DataScript and switches scene.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using FenveFen;
using DG.Tweening;

public class GarageController : MonoBehaviour {
	public static GarageController Instance;
	public GameObject m_ColorButton;
	public BicycleScript[] m_BicyleScripts;
	public SpriteRenderer[] m_ColorCups;
	public Bicycle[] m_Bicycles;
	public GameObject[] m_Platforms;
	public Transform m_LeftPosition;
	public Transform m_RightPosition;
	/// <summary>
	/// Public because SphereScript reads it and only calls DataScript.SetBicycle while no platform
	/// slide is running.
	/// </summary>
	public bool isCompliteMovementPlatform = true;
	public GameObject m_ColorPanel;
	public Transform PlayButton;

    bool isPanelView;
    /// <summary>
    /// Time of the last panel interaction; Timer closes the panel five seconds after it, and
    /// ChangeColor refreshes it so picking colors keeps the panel open.
    /// </summary>
    float m_TimerForViewPanel = 0f; 
    Spine.Unity.SkeletonAnimation[] m_BicyclesSkeleton;
    Spine.Unity.SkeletonAnimation[] m_BicyclesWheel;
    /// <summary>
    /// Index of the bicycle under construction; bicycles below it are finished.
    /// </summary>
    int m_BicycleNumber;
    /// <summary>
    /// Parts already built on that bicycle, from 0 to 6.
    /// </summary>
    int m_part;
    /// <summary>
    /// Index of the platform currently centred at local X 0.
    /// </summary>
    int m_NumberCurrentPlatform;
    /// <summary>
    /// Makes the tutorial branch of ViewColorPanel open the panel only once.
    /// </summary>
    bool isDown = false;
    // Use this for initialization
    void Start () {
		Instance = this;

        TutorialScript.Instance.Init(null, 0, "Tap");

        // Indexes m_ColorCups and DataScript's skin and color arrays with the same i, so they must
        // hold at least as many entries as m_BicyleScripts.
        for ( int i = 0; i < m_BicyleScripts.Length; ++i )
		{
			m_BicyleScripts[i].SetBicycleSkin(DataScript.Instance.BicycleSkins[i], i);
            DataScript.Instance.SetRiderSkin(m_BicyleScripts[i]);
            m_BicyleScripts[i].HideRider();
			m_BicyleScripts[i].Stop();
			m_ColorCups[i].color = DataScript.Instance.m_Colors[i];
		}

		m_BicyleScripts[DataScript.Instance.m_BicycleSkinID].SetColor(DataScript.Instance.m_BicycleColorID);
		// Seven levels per bicycle: level 16 gives (15) / 7 = 2 finished bicycles and 15 % 7 = 1
		// built part on bicycle 2.
		m_BicycleNumber = (DataScript.Instance.m_CurrentLevel - 1) / 7;
		m_part = (DataScript.Instance.m_CurrentLevel - 1) % 7;
		// The finished display for bicycle i is m_BicyleScripts[i + 1], one slot ahead, so the
		// script array needs one more entry than m_Bicycles.
		for ( int i = 0; i < m_BicycleNumber; ++i )
		{
			m_Bicycles [i].transform.FindChild("full").gameObject.SetActive(false);
			m_Bicycles [i].transform.FindChild("parts").gameObject.SetActive(false);
			m_BicyleScripts [i + 1].gameObject.SetActive(true);
		}
		
		for ( int i = 0; i < m_part; ++i )
		{
			m_Bicycles[m_BicycleNumber].SetPart(i);
		}

		// A bicycle with all six parts is shown finished right away, unless it is new; then
		// SphereScript's new-bicycle rotation calls ViewNewBicycle after its particle effect.
		if ( m_part == 6 && !DataScript.Instance.isNewBicycle )
		{
			m_BicyleScripts[m_BicycleNumber + 1].gameObject.SetActive(true);
			m_Bicycles [m_BicycleNumber].transform.FindChild("full").gameObject.SetActive(false);
			m_Bicycles [m_BicycleNumber].transform.FindChild("parts").gameObject.SetActive(false);
		}

		if ( !DataScript.Instance.isNewBicycle )
		{
            if (DataScript.Instance.isTutorial)
            {
                TutorialScript.Instance.Init(m_RightPosition.position, 5, "Tap");
            }

            // The value PlaySound returns, plus 0.2 seconds, is the delay before the second voice
            // line.
            DG.Tweening.DOVirtual.DelayedCall(AudioController.PlaySound("hp-8", AudioController.StreamGroup.VOICE, 1f, false, 1f) + 0.2f, () => {
                AudioController.PlaySound("hp-9", AudioController.StreamGroup.VOICE, 1f, false, 1f);
            });
		}
	}

	/// <summary>
	/// Stops every DOTween tween in the scene, not just this object's; SphereScript calls it on the
	/// first tutorial tap to the right.
	/// </summary>
	public void KillAllTween()
	{
		DOTween.KillAll();
	}

    /// <summary>
    /// Same swap as the six-part case in Start, run later by SphereScript once the new bicycle has
    /// rotated to the front.
    /// </summary>
    public void ViewNewBicycle()
	{
		m_BicyleScripts [m_BicycleNumber + 1].gameObject.SetActive(true);

		m_Bicycles [m_BicycleNumber].transform.FindChild ("full").gameObject.SetActive (false);
		m_Bicycles [m_BicycleNumber].transform.FindChild ("parts").gameObject.SetActive (false);
	}

	public void ChangeColor(int index)
	{
		m_TimerForViewPanel = Time.time;
		DataScript.Instance.ChangeColor(index);
		m_BicyleScripts[DataScript.Instance.m_BicycleSkinID].SetColor(index);
	}

	public int GetBicycleColor(int index)
	{
		return m_BicyleScripts[index].GetColor();
	}

	/// <summary>
	/// Only hides the rider of the bicycle at prev.
	/// </summary>
	public void ChangeRider(int prev, int now)
	{
		m_BicyleScripts[prev].HideRider();
	}

	/// <summary>
	/// Slides the centred platform out to the right and brings the previous one in the ring from
	/// the left to X 0. With three platforms at index 0, platform 2 enters and the index becomes 2.
	/// The flag is cleared only by the outgoing tween's OnComplete.
	/// </summary>
	public void ToLeft(float duration)
	{
		if ( isCompliteMovementPlatform )
		{
			isCompliteMovementPlatform = false;
			m_Platforms [m_NumberCurrentPlatform].transform.DOLocalMoveX(m_RightPosition.transform.localPosition.x, duration).OnComplete(() =>
			{
				isCompliteMovementPlatform = true;
			});

			if ( m_NumberCurrentPlatform == 0 )
			{
				m_Platforms [m_Platforms.Length - 1].transform.localPosition = m_LeftPosition.localPosition;
				m_Platforms [m_Platforms.Length - 1].transform.DOLocalMoveX(0f, duration);
				m_NumberCurrentPlatform = m_Platforms.Length - 1;
			}
			else
			{
				m_Platforms [m_NumberCurrentPlatform - 1].transform.localPosition = m_LeftPosition.localPosition;
				m_Platforms [m_NumberCurrentPlatform - 1].transform.DOLocalMoveX(0f, duration);
				m_NumberCurrentPlatform--;
			}
		}
	}

	/// <summary>
	/// Mirror of ToLeft: the centred platform leaves to the left and the next one, wrapping from
	/// the last to 0, enters from the right.
	/// </summary>
	public void ToRight(float duration)
	{
		if ( isCompliteMovementPlatform )
		{
			isCompliteMovementPlatform = false;
			m_Platforms [m_NumberCurrentPlatform].transform.DOLocalMoveX(m_LeftPosition.transform.localPosition.x, duration).OnComplete(() => {
				isCompliteMovementPlatform = true;
			});
			if ( m_NumberCurrentPlatform == m_Platforms.Length - 1 )
			{
				m_Platforms [0].transform.localPosition = m_RightPosition.localPosition;
				m_Platforms [0].transform.DOLocalMoveX(0f, duration);
				m_NumberCurrentPlatform = 0;
			}
			else
			{
				m_Platforms [m_NumberCurrentPlatform + 1].transform.localPosition = m_RightPosition.localPosition;
				m_Platforms [m_NumberCurrentPlatform + 1].transform.DOLocalMoveX(0f, duration);
				m_NumberCurrentPlatform++;
			}
		}
	}

	public void Play()
	{
		// A part is assigned only when replaying the newest level and the bicycle is unfinished;
		// level 16 gives 2 * 6 + 1 = 13, otherwise -1.
		if ( DataScript.Instance.m_CurrentLevel == DataScript.Instance.m_NowLevel )
		{
			if ( m_part >= 6 )
			{
				DataScript.Instance.m_BicycleID = -1;
			}
			else
			{
				DataScript.Instance.m_BicycleID = m_BicycleNumber * 6 + m_part;
			}
		}
		else
		{
			DataScript.Instance.m_BicycleID = -1;
		}
        if (DataScript.Instance.isTutorial)
        {
            DataScript.Instance.CloseTutorial();
        }
        // Stops a pending Timer so it does not move the panel while the scene is changing.
        StopAllCoroutines();
        AudioController.StopSound(AudioController.StreamGroup.VOICE);
        if (DataScript.Instance.isArcade)
        {
            SceneLoader.Instance.SwitchToScene(Scenes.Arcade, SceneLoader.TransitionMethod.Default, -1f, UnityEngine.SceneManagement.LoadSceneMode.Single);
        }
        else
        {
            SceneLoader.Instance.SwitchToScene(Scenes.Runner, SceneLoader.TransitionMethod.Default, -1f, UnityEngine.SceneManagement.LoadSceneMode.Single);
        }
	}

	public void ViewColorPanel()
	{
        // In the tutorial the panel only opens, prompting at Color4 with a voice line, and every
        // call also turns SphereScript back to bicycle 0.
        if (DataScript.Instance.isTutorial)
        {
            if (!isDown)
            {
                isDown = true;
                isPanelView = true;
                m_ColorPanel.transform.DOLocalMoveY(3.85f, 0.5f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    AudioController.StopSound(AudioController.StreamGroup.VOICE);
                    TutorialScript.Instance.Init(m_ColorPanel.transform.FindChild("Color4").position, 5, "Tap");
                    AudioController.PlaySound("hp-13", AudioController.StreamGroup.VOICE, 1f, false, 1f);
                });
            }

            SphereScript.instance.Rotate();
        }
        else
        {
            if (!isPanelView)
            {
                m_TimerForViewPanel = Time.time;
                isPanelView = true;
                m_ColorPanel.transform.DOLocalMoveY(3.85f, 0.5f).SetEase(Ease.Linear);
                StartCoroutine(Timer());
            }
            else
            {
                // Cancels the auto-close Timer so it cannot fire after this manual close.
                StopAllCoroutines();

                // isPanelView stays true until the close tween ends, so a call during closing
                // starts another close rather than an open.
                m_ColorPanel.transform.DOLocalMoveY(6.7f, 0.5f).SetEase(Ease.Linear).OnComplete(() => { isPanelView = false; });
            }
        }
	}

    /// <summary>
    /// Checks every 0.5 seconds, so the panel closes 5 to 5.5 seconds after the last ChangeColor or
    /// open.
    /// </summary>
    IEnumerator Timer()
    {
        while (Time.time - m_TimerForViewPanel < 5f)
        {
            yield return new WaitForSeconds(0.5f);
        }

        m_ColorPanel.transform.DOLocalMoveY(6.7f, 0.5f).SetEase(Ease.Linear).OnComplete(() => { isPanelView = false; });
    }
}
