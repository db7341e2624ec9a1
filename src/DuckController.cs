/*
 * Plays the duck clip only while the object's x position lies between the screen edges, widened by
 * half a unit on each side.
 */
using UnityEngine;

public class DuckController : MonoBehaviour {

	private Vector2 screenBounds;

	public void PlayIdleSound(){
		if( (transform.position.x < screenBounds.y) && (transform.position.x > screenBounds.x) ){
			AudioController.PlaySound(Duck_Sound, AudioController.StreamGroup.FX, -1f, false, 1f);
		}
	}

	public AudioClip Duck_Sound;
	
	void Start () {
		screenBounds.x = GetScreen.left - 0.5f;
		screenBounds.y = GetScreen.right + 0.5f;
		
	}
	
}
