using UnityEngine;
using DG.Tweening;

public partial class PrisesController
{
    /// <summary>
    /// Stops the celebration a previous race left running.
    /// </summary>
    public void Release()
    {
        if (WinnersAnim != null)
        {
            WinnersAnim.Kill();
        }
        Firework.Stop();
        Bubbles.SetActive(false);
    }
}
