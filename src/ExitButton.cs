/*
 * Button that squashes briefly when pressed and closes the map's level menu on release through
 * MapController.Instance.HideMenu.
 */
using UnityEngine;
using DG.Tweening;

public class ExitButton : MonoBehaviour
{
    private float time = 0.05f;
    private float x = 1.2f;
    private float y = 0.6f;

    private void OnMouseDown()
    {
        gameObject.transform.DOScaleX(x, time);
        // Widens to 1.2 and flattens to 0.6 over 0.05 seconds, then both axes tween back to 1.
        gameObject.transform.DOScaleY(y, time).OnComplete(() =>
        {
            gameObject.transform.DOScaleX(1, time);
            gameObject.transform.DOScaleY(1, time);
        });
    }

    /// <summary>
    /// Unity calls this only when the release happens over the same collider that was pressed.
    /// </summary>
    private void OnMouseUpAsButton()
    {
        MapController.Instance.HideMenu();
    }
}
