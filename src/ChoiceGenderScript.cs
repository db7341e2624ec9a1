/*
 * Gender pick button. A press squashes it to 0.6 by 0.3, then it returns to 0.5. A release plays
 * the click, restarts the promo bicycles, hides the gender menu and stores the choice through
 * ChoiceGender.
 */
using UnityEngine;
using DG.Tweening;

public class ChoiceGenderScript : MonoBehaviour
{
		public bool isGirl;
		private float time = 0.05f;
		private float x = 0.6f;
		private float y = 0.3f;

		private void OnMouseDown ()
		{
				gameObject.transform.DOScaleX (x, time);
				gameObject.transform.DOScaleY (y, time).OnComplete (delegate {
						gameObject.transform.DOScaleX (0.5f, time);
						gameObject.transform.DOScaleY (0.5f, time);
				});
		}
	
		private void PlayOnCLick ()
		{
				AudioController.PlaySound ("Button - Click", AudioController.StreamGroup.FX, 1, false, 1);
				Vibration.Vibrate (10);
		}

		private void OnMouseUpAsButton ()
		{
				PlayOnCLick ();
				MainMenuController.instance.StartBicycle ();
				MainMenuController.instance.m_GenderMenu.SetActive (false);
				DataScript.Instance.ChoiceGender (isGirl);
		}
}
