/*
 * Shows race progress as head markers on a bar. Init gives each marker its head sprite, puts it at
 * the bar start and sets the scale from track units to bar units, then MyUpdate places markers.
 * Release undoes Init's sorting lift, so it must follow Init.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScrollbarController : MonoBehaviour
{
    public static ScrollbarController Instance;

    private int inactivePlayer;
    private float TackLength;
    private float coefficient;

    private Vector3 tmpv3;

    public Transform[] Players;
    public Transform BarStart;
    public Transform BarEnd;
    private SpriteRenderer[] playersSR;

    void Awake()
    {
        Instance = this;
    }

    public void Init(float startPos, float finishPos, int inactivePlayer, List<Sprite> heads)
    {
        BarEnd.GetComponent<Alignment>().SetAlignment();
        playersSR = new SpriteRenderer[Players.Length];
        this.inactivePlayer = inactivePlayer;
        // With BarEnd at x 5 and a track from 0 to 100 the scale is 0.05, so position 40 puts a
        // marker at x 2.
        coefficient = BarEnd.localPosition.x / (finishPos - startPos);
        for (int i = 0; i < Players.Length; i++)
        {
            playersSR[i] = Players[i].GetComponentInChildren<SpriteRenderer>();
            playersSR[i].sprite = heads[i];
            Players[i].localPosition = Vector3.zero;
        }
        // Draws the local player's marker 6 orders above the others; Release takes off the same 6.
        playersSR[RunnerController.Instance.playerID].sortingOrder += 6;
    }

    public void MyUpdate(ref float[] playersPositions)
    {
        tmpv3 = Vector3.zero;
        for (int i = 0; i < playersPositions.Length; i++)
        {
            if (inactivePlayer != i && playersPositions[i] >= 0)
            {
                // A marker at or past the bar end is not moved again; the inactive player and
                // negative positions are skipped.
                if (Players[i].localPosition.x < BarEnd.localPosition.x)
                {
                    tmpv3.x = playersPositions[i] * coefficient;
                    Players[i].localPosition = tmpv3;
                }
            }
        }
    }

    public void Release()
    {
        playersSR[RunnerController.Instance.playerID].sortingOrder -= 6;
    }
}
