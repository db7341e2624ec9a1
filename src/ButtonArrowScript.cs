/*
 * Arrow button that steps a skin chooser left or right. A press squashes the sprite and springs it
 * back. A completed tap calls ToLeft or ToRight on the ChoiceSkinPlayer. During the tutorial, the
 * first tap after enabling clears the "Tap" hint and calls ChoiceTypeOfGameTutorial. Only the
 * right arrow, and only when enabled in the map menu, shows that hint.
 */
using UnityEngine;
using DG.Tweening;

public class ButtonArrowScript : MonoBehaviour
{
		public bool isLeft;
		public ChoiceSkinPlayer m_ChoiceSkinPlayer;
		/// <summary>
		/// Reset by the right arrow in OnEnable, so the tutorial step in OnMouseUpAsButton runs
		/// once per enable.
		/// </summary>
		private bool isTap;

		private float time = 0.05f;
		private float x = 1.116f;
		private float y = 0.558f;

		void OnEnable ()
		{
				if (!isLeft && MapController.Instance != null && MapController.Instance.isMenu) {
						isTap = false;
						if (DataScript.Instance.isTutorial) {
								TutorialScript.Instance.Init (gameObject.transform.position, 1, "Tap");
								AudioController.PlaySound ("hp-4", AudioController.StreamGroup.VOICE, 1, false, 1);
						}
				}
		}

		void OnMouseDown ()
		{
				if (isLeft) {
						// The left arrow keeps a negative X scale so it stays mirrored through the
						// squash (-1.116, 0.558) and the rest pose (-0.93, 0.93).
						gameObject.transform.DOScaleX (-x, time);
						gameObject.transform.DOScaleY (y, time).OnComplete (delegate {
								gameObject.transform.DOScaleX (-0.93f, time);
								gameObject.transform.DOScaleY (0.93f, time);
						});
				} else {
						gameObject.transform.DOScaleX (x, time);
						gameObject.transform.DOScaleY (y, time).OnComplete (delegate {
								gameObject.transform.DOScaleX (0.93f, time);
								gameObject.transform.DOScaleY (0.93f, time);
						});
				}
		}

		private void OnMouseUpAsButton ()
		{
				DataScript.Instance.PlayOnCLick ();
				if (isLeft) {
						m_ChoiceSkinPlayer.ToLeft ();
				} else {
						m_ChoiceSkinPlayer.ToRight ();
				}
				// isTap stops repeated taps from re-running the tutorial step.
				if (!isTap && DataScript.Instance.isTutorial) {
						isTap = true;
						TutorialScript.Instance.Init (null, 0, "Tap");
						if (MapController.Instance != null)
								MapController.Instance.ChoiceTypeOfGameTutorial ();
				}
		}
}
