/*
 * Runs a Spine character's countdown that starts a race. Init sets a looping Idle, subscribes
 * OnEnd to the animation End event and places the character beside the flag. StartCountdown plays
 * HandUp; from there OnEnd chains HandUp, the Dialog coroutine (Say2, Say2, Say3 with voice clips
 * on track 1), then HandDown. After HandDown it returns to Idle, starts the race and hides ten
 * seconds later.
 */
using UnityEngine;
using System.Collections;
using Spine;

public class GazelleAnimation : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it holds the last awakened instance.
    /// </summary>
    public static GazelleAnimation Instance;

    public Transform m_Flag;
    public Spine.Unity.SkeletonAnimation m_SkeletonAnimation;
    public AudioClip[] Sounds = new AudioClip[3];

    void Awake()
    {
        Instance = this;
    }

    public void Init()
    {
		if (m_SkeletonAnimation == null) 
		{
	        m_SkeletonAnimation = gameObject.GetComponent<Spine.Unity.SkeletonAnimation>();
		}
        // Builds the animation state if it is missing, so the state calls below have something to
        // act on.
        if (m_SkeletonAnimation.state == null)
        {
            m_SkeletonAnimation.Initialize(false);
        }
        m_SkeletonAnimation.state.SetAnimation(0, "Idle", true);
        // Without this handler the sequence would stop after HandUp.
        m_SkeletonAnimation.state.End += OnEnd;
        // A flag at x = 10 puts the character at x = 14, keeping its current y.
        transform.position = new Vector3(m_Flag.transform.position.x + 4f, transform.position.y, 0);

    }

    public void PlaySound(int index)
    {
        if (index == 2)
        {
            RunnerController.Instance.StartTheRace();
        }
    }

    IEnumerator Dialog()
    {
        m_SkeletonAnimation.state.SetAnimation(1, "Say2", false);
        AudioController.PlaySound("Goat_ready", AudioController.StreamGroup.FX);
        // A 2-second clip gives a 3-second pause before the next line.
        yield return new WaitForSeconds(LanguageAudio.GetSoundByName("Goat_ready",true).length + 1f);
        m_SkeletonAnimation.state.SetAnimation(1, "Say2", false);
        AudioController.PlaySound("Goat_stady", AudioController.StreamGroup.FX);
        yield return new WaitForSeconds(LanguageAudio.GetSoundByName("Goat_stady", true).length + 1f);
        AudioController.PlaySound("Goat_go", AudioController.StreamGroup.FX);
        m_SkeletonAnimation.state.SetAnimation(1, "Say3", false);
    }

    void OnEnd(TrackEntry trackEntry)
    {
        if (trackEntry.animation.name == "HandUp")
        {
            StartCoroutine(Dialog());
        }
        else if (trackEntry.animation.name == "Say3")
        {
            m_SkeletonAnimation.state.ClearTrack(1);
            m_SkeletonAnimation.state.SetAnimation(0, "HandDown", false);
        }
        else if (trackEntry.animation.name == "HandDown")
        {
            m_SkeletonAnimation.state.ClearTrack(1);
            m_SkeletonAnimation.state.SetAnimation(0, "Idle", false);
            RunnerController.Instance.StartTheRace();
            Invoke("Hide",10f);
        }
    }

    void Hide()
    {
        gameObject.SetActive(false);
    }

    public void StartCountdown()
    {
        // Init must have run first, or OnEnd never continues the sequence.
        m_SkeletonAnimation.state.SetAnimation(0, "HandUp", false);


    }
}
