using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The older sprite bicycle's pedal sets and its voice lines around an ad.
/// </summary>
public partial class BicycleScript : MonoBehaviour
{
    public Transform[] Pedals;

    public Transform StraightPedals;
    public Transform InclinedPedals;

    public void SetPedalRotation(Vector3 rotation)
    {
        foreach (Transform t in Pedals)
        {
            // Each call starts a new 0.1 s tween.
            t.DOLocalRotate(rotation, 0.1f);
        }
    }

    /// <summary>
    /// Exactly one of the two pedal sets is visible: true shows the straight set, false the
    /// inclined one.
    /// </summary>
    public void ShowPedals(bool show)
    {
        StraightPedals.gameObject.SetActive(show);
        InclinedPedals.gameObject.SetActive(!show);
    }

    /// <summary>
    /// The sound and the rider's speech use the same clip name so voice and lip animation match.
    /// </summary>
    public void SayBeforeAd()
    {
        AudioController.PlaySound("hp-5", AudioController.StreamGroup.FX, 1, false, 1);
        Say("hp-5");
    }

    public void SayAfterAd()
    {
        AudioController.PlaySound("hp-6", AudioController.StreamGroup.FX, 1, false, 1);
        Say("hp-6");
    }
}
