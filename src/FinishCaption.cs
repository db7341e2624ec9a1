using UnityEngine;

/*
 * This class calls out whenever a Player, or Animal, hits the finish lines
 */
public class FinishCaption : MonoBehaviour {


    /// <summary>
    /// Set in Awake; the last instance to wake wins.
    /// </summary>
    public static FinishCaption Instance;

    /// <summary>
    /// Five flags for four racer tags; the fifth is never set by the trigger.
    /// </summary>
    private bool[] Finished = new bool[5];
    private string[] Players = new string[4] { "Hippo", "Panda", "Rhino", "Raccoon" };

    public void OnTriggerEnter2D(Collider2D Hit)
    {
    for (int i = 0; i < Players.Length; i++)
        {
            // A racer is reported once per race; repeat triggers are ignored until Init clears the
            // flags.
            if (Hit.tag.Equals(Players[i]) && !Finished[i])
            {
                // The index passed on is the position in the tag list, so reordering the names
                // changes which racer is reported.
                RunnerController.Instance.PlayerAtFinish(i);
                Finished[i] = true;
                break;
            }
        }
    }

    /*
     * Initializes each sections Finished flag.
     */
    public void Init()
    {
        for (int i = 0; i < Finished.Length; i++)
        {
            Finished[i] = false;
        }
    }

    /*
     * Initializes Instance (sets self to instance)
     */
    void Awake()
    {
        Instance = this;
    }
}
