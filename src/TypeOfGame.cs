/*
 * Acts as a game-mode button. Pressing it squashes it to 1.116 by 0.558 over 0.05 seconds, settles
 * it to 0.93 and stops the map tutorial. Releasing over it starts arcade or runner mode on
 * MapController, depending on isArcade.
 */
using DG.Tweening;
using UnityEngine;

public class TypeOfGame : MonoBehaviour
{
	public bool isArcade;
	private float time = 0.05f;
	private float x = 1.116f;
	private float y = 0.558f;

	private void OnMouseDown()
	{
		gameObject.transform.DOScaleX(x, time);
		gameObject.transform.DOScaleY(y, time).OnComplete(() =>
		{
			gameObject.transform.DOScaleX(0.93f, time);
			gameObject.transform.DOScaleY(0.93f, time);
		});
       MapController.Instance.StopTutorialForTypeGame();
	}

	void OnMouseUpAsButton()
	{
		if (isArcade)
		{
			MapController.Instance.PlayArcade();
		}
		else
		{
			MapController.Instance.PlayRunner();
		}
	}

	void ResetScale()
	{
		gameObject.transform.DOScaleX(0.93f, time);
		gameObject.transform.DOScaleY(0.93f, time);
	}
}
