/*
 * Level button on the map. Each button starts inactive in Awake and listens to MapController's
 * static ActivateLevel and DisableLevel events while enabled. Every button receives every
 * broadcast but reacts only when the level number equals its own m_Level, switching sprite and
 * clickability. A click counts only when the button is active and MapController is neither in menu
 * mode nor dragging. A click plays the click sound, vibrates and calls ChoiseLevel with this
 * level.
 */
using UnityEngine;
using DG.Tweening;

public class ButtonControllerForChoiceLevel : MonoBehaviour
{
		public int m_Level;
		public bool isActive;

		public Sprite m_Active;
		public Sprite m_Inactive;
		public Sprite m_CurrentLevel;
		public CameraController m_Camera;
		SpriteRenderer m_SpriteRenderer;

		private float time = 0.05f;
		private float scaleX = 1.2f;
		private float scaleY = 0.6f;
		private float x = 0.5f;
		private float y = 0.5f;

		void OnMouseDown ()
		{
				if (isActive && !MapController.Instance.isMenu && !MapController.Instance.isDrag) {
						// Squash to 0.6 by 0.3 (0.5×1.2, 0.5×0.6) over 0.05 s, then back to 0.5 by
						// 0.5 when the Y tween completes.
						gameObject.transform.DOScaleX (x * scaleX, time);
						gameObject.transform.DOScaleY (y * scaleY, time).OnComplete (delegate {
								gameObject.transform.DOScaleX (x, time);
								gameObject.transform.DOScaleY (y, time);
						});														
				}		
		}

		void Awake ()
		{
				isActive = false;
				m_SpriteRenderer = gameObject.GetComponent <SpriteRenderer> ();
		}

		void OnEnable ()
		{
				// Subscribed here and removed in OnDisable, so disabled buttons ignore broadcasts
				// and destroyed ones leave no handlers on the static events.
				MapController.ActivateLevel += Activated;
				MapController.DisableLevel += Disabled;
				// The camera is looked up again on each enable, and Activated uses it when isMove
				// is true.
				m_Camera = FindObjectOfType (typeof(CameraController)) as CameraController;
		}

		void OnDisable ()
		{
				MapController.ActivateLevel -= Activated;
				MapController.DisableLevel -= Disabled;
		}

		void PlayOnCLick ()
		{
				AudioController.PlaySound ("Button - Click", AudioController.StreamGroup.FX, 1, false, 1);
				Vibration.Vibrate (10);
		}

		private void OnMouseUpAsButton ()
		{
				if (isActive && !MapController.Instance.isMenu && !MapController.Instance.isDrag) {
						PlayOnCLick ();
						MapController.Instance.ChoiseLevel (m_Level);	
				}
		}

		public void Activated (int _level, bool isMove)
		{
				if (_level == m_Level) {
						isActive = true;
						m_SpriteRenderer.sprite = m_Active;
						// With isMove set, the camera is centred horizontally on this button's x.
						if (isMove) {
								m_Camera.SetPosition (transform.position.x);
						}
						// The current-level sprite overrides the plain active sprite set just
						// above.
						if (m_Level == DataScript.Instance.m_CurrentLevel) {
								m_SpriteRenderer.sprite = m_CurrentLevel;
						}
				}
		}

		public void Disabled (int _level)
		{
				if (_level == m_Level) {
						isActive = false;
						m_SpriteRenderer.sprite = m_Inactive;
						// The tint is also reset to white, which Activated never does.
						m_SpriteRenderer.color = Color.white;	
				}
		}
}
