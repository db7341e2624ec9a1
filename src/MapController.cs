/*
 * Singleton controller for the level map scene, exposed through Instance to the camera and the
 * menu buttons. Start raises the static ActivateLevel event for levels 1 to the saved current
 * level and DisableLevel for the rest, chooses gender icons, initialises the camera and builds an
 * ordered list of level buttons for the tutorial pointer. Choosing a level opens a menu, sets
 * isMenu so that camera dragging stops, and replaces the voice reminder; closing the menu restarts
 * it. Every coroutine here is stopped with StopAllCoroutines, so opening or closing the menu also
 * ends any other running tutorial loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FenveFen;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MapController : MonoBehaviour
{
    public static MapController Instance;
    public CameraController m_CameraController;
    /// <summary>
    /// Written by CameraController while a drag is in progress.
    /// </summary>
    public bool isDrag;
    public GameObject m_Menu;
    public Image[] m_ImageIcons;
    public Sprite[] m_GirlIcons;
    public Sprite[] m_BoyIcons;
    public bool isMenu;
    /// <summary>
    /// Levels run from 1 to 35 inclusive.
    /// </summary>
    private int m_MaxLevel = 35;
    private int m_CurrentLevel;
    public Sprite red;
    public Sprite green;
    public SpriteRenderer[] m_PartsOfMap;
    public Image[] m_Buttons;
    private List<ButtonControllerForChoiceLevel> m_ButtonList;

    private float CharachterChangeDuration = 0.5f;

    /// <summary>
    /// Both events are raised without a null check, so listeners must subscribe before Start runs.
    /// </summary>
    public delegate void LevelDelegateActive(int level, bool isMove);

    public static event LevelDelegateActive ActivateLevel;

    public delegate void LevelDelegateDisable(int level);

    public static event LevelDelegateDisable DisableLevel;

    private void Awake()
    {
        Instance = this;
        isDrag = false;
    }

    private void Start()
    {
        DataScript.Instance.PlayMusic();
        m_CurrentLevel = DataScript.Instance.m_CurrentLevel;

        m_Buttons[DataScript.Instance.m_CharacterID].sprite = green;

        // With m_CurrentLevel = 3, levels 1 to 3 get ActivateLevel(i, true) and levels 4 to 35 get
        // DisableLevel.
        for (int i = 1; i < m_MaxLevel + 1; i++)
        {
            if (i <= m_CurrentLevel)
            {
                ActivateLevel(i, true);
            }
            else
            {
                DisableLevel(i);
            }
        }
        if (DataScript.Instance.m_Gender == 1)
        {
            for (int i = 0; i < m_ImageIcons.Length; i++)
            {
                m_ImageIcons[i].sprite = m_GirlIcons[i];
            }
        }
        else
        {
            for (int i = 0; i < m_ImageIcons.Length; i++)
            {
                m_ImageIcons[i].sprite = m_BoyIcons[i];
            }
        }
        if (DataScript.Instance.isDrawPoints)
        {
            // Runs after the activation loop, so the current level is switched off again;
            // AnimationForCurrentLevel later activates it with isMove = false.
            DisableLevel(m_CurrentLevel);
        }
        m_CameraController.Init();
        m_Menu.SetActive(false);

        m_ButtonList = new List<ButtonControllerForChoiceLevel>();
        ButtonControllerForChoiceLevel[] _buttons = FindObjectsOfType<ButtonControllerForChoiceLevel>();
        int level = 1;
        // Orders buttons by m_Level through repeated scans, e.g. levels {2, 1, 3}: the first pass
        // adds 1 and then finds no 3 yet is added, the second pass adds 2 and then 3. It expects
        // m_Level values to be exactly 1 to N.
        while (level <= _buttons.Length)
        {
            for (int j = 0; j < _buttons.Length; j++)
            {
                if (_buttons[j].m_Level == level)
                {
                    m_ButtonList.Add(_buttons[j]);
                    ++level;
                }
            }
        }

        StartTutorialForMap();
    }

    public void AnimationForCurrentLevel()
    {
        ActivateLevel(m_CurrentLevel, false);
    }

    public void PlayArcade()
    {
        DataScript.Instance.PlayOnCLick();
        DataScript.Instance.isArcade = true;
        SceneLoader.Instance.SwitchToScene(Scenes.Garage);
    }

    public void PlayRunner()
    {
        DataScript.Instance.PlayOnCLick();
        DataScript.Instance.isArcade = false;
        SceneLoader.Instance.SwitchToScene(Scenes.Garage);
    }

    public void ChoiceTypeOfGameTutorial()
    {
        StartCoroutine(TypeOfGame());
    }

    IEnumerator TypeOfGame()
    {
        bool direction = false;
        // Points at the first of two fixed positions immediately, then switches between the two
        // every 2 seconds until stopped.
        TutorialScript.Instance.Init(new Vector2(-1.496f, -0.866f),1,"Tap");
        AudioController.PlaySound("hp-5", AudioController.StreamGroup.VOICE);
        while (true)
        {
            yield return new WaitForSeconds(2);
            if (direction)
            {
                TutorialScript.Instance.Init(new Vector2(-1.496f, -0.866f), 1, "Tap");
            }
            else
            {
                TutorialScript.Instance.Init(new Vector2(1.383f, -0.866f), 1, "Tap");
            }
            direction = !direction;
        }
    }

    public void StopTutorialForTypeGame()
    {
        StopAllCoroutines();
        TutorialScript.Instance.Init(null, 0, "Tap");
        AudioController.StopSound(AudioController.StreamGroup.VOICE);
    }

    private void StartTutorialForMap()
    {
        AudioController.StopSound(AudioController.StreamGroup.VOICE);
        StartCoroutine(MapReminder(10));
    }

    IEnumerator MapReminder(float timer)
    {
        string sound = "hp-3";
        if (DataScript.Instance.isTutorial)
        {
            // Points at the current level's button, whose list index is one less than the level
            // number, and plays the prompt once.
            TutorialScript.Instance.Init(m_ButtonList[DataScript.Instance.m_CurrentLevel - 1].gameObject.transform.position, 1, "Tap");
            AudioController.PlaySound(sound, AudioController.StreamGroup.VOICE);
        }
        // The prompt replays every timer seconds whether or not the tutorial is on, until a
        // StopAllCoroutines call ends it.
        while (true)
        {
            yield return new WaitForSeconds(timer);
            AudioController.PlaySound(sound, AudioController.StreamGroup.VOICE);
        }
    }

    public void HideMenu()
    {
        StopAllCoroutines();
        DataScript.Instance.PlayOnCLick();
        isMenu = false;
        StartTutorialForMap();
        m_Menu.SetActive(false);
    }

    public void ChoiseLevel(int index)
    {
        StopAllCoroutines();
        AudioController.StopSound(AudioController.StreamGroup.VOICE);
        // Stops camera dragging while the menu is open; HideMenu clears it.
        isMenu = true;
        DataScript.Instance.ChekCloud(index);
        // Label text is "Level  " followed by the number, with two spaces.
        m_Menu.transform.FindChild("LevelNumber").GetComponent<TextMesh>().text = "Level  " + index;
        m_Menu.SetActive(true);
    }

    public void ChoiceCharacter(int index)
    {
        // The old selection's button turns red and the new one green; choosing the same character
        // again changes nothing.
        if (DataScript.Instance.m_CharacterID != index)
        {
            m_Buttons[DataScript.Instance.m_CharacterID].sprite = red;
            DataScript.Instance.SetCharacter(index);
            m_Buttons[index].sprite = green;
        }
    }
}
