/*
 * Runs the end-of-race celebration as a scene singleton. Awake publishes Instance, caches each
 * face's sprite and label through Init, and puts the firework and bubbles on the Interface sorting
 * layer at order 24. FIX and Oink each start an effect and sound and set congratulated, which
 * CongratulationsFinished reports and Init clears.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public partial class PrisesController : MonoBehaviour
{
    public static PrisesController Instance;
    public ParticleSystem Firework;
    public SpriteRenderer Background;
    private SpriteRenderer[] FacesSR;
    private Text[] FacesLabel;

    public Transform pedestal;
    public Transform[] Faces, Prises;

    private bool playerWon;

    private bool congratulated = false;

    private int playersPlace;
    private List<int> playersFinished;

    public GameObject Bubbles;

    public AudioClip Hurray;
    public AudioClip PeppaLough;

    private Sequence WinnersAnim;

    #region Инициализация
    void Awake()
    {
        Instance = this;
        Init();
        Firework.GetComponent<Renderer>().sortingLayerName = "Interface";
        Firework.GetComponent<Renderer>().sortingOrder = 24;
        Bubbles.GetComponent<Renderer>().sortingLayerName = "Interface";
        Bubbles.GetComponent<Renderer>().sortingOrder = 24;
    }

    public bool CongratulationsFinished()
    {
        return congratulated;
    }

    public void Init()
    {
		congratulated = false;
        Release();

        FacesSR = new SpriteRenderer[Faces.Length];
        FacesLabel = new Text[Faces.Length];

        // Each entry takes the first SpriteRenderer and Text found on that face or its children,
        // in the same order as Faces.
        for (int i = 0; i < Faces.Length; i++)
        {
            FacesSR[i] = Faces[i].GetComponentInChildren<SpriteRenderer>();
            FacesLabel[i] = Faces[i].GetComponentInChildren<Text>();
        }
    }
    #endregion

    #region Поздравление
    void FIX()
    {
        Firework.Play();
        congratulated = true;
        AudioController.PlaySound(Hurray, AudioController.StreamGroup.FX, -1, false, 1);
    }
    void Oink()
    {
        Bubbles.SetActive(true);
        congratulated = true;
        AudioController.PlaySound(PeppaLough, AudioController.StreamGroup.FX, -1, false, 1);
    }
    #endregion
}
