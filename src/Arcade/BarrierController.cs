/*
 * Drives a sprite-based obstacle. Start captures its base scale and animator speed, then starts an
 * endless ±10% scale pulse on its child renderer. A Player trigger reports the obstacle's tag to
 * ArcadeController.Instance once, then reacts by tag: Water, Pumpkin and Parrot raise the
 * animator's HitDetected flag, Star flies into ArcadeController.Instance.StarSprite, and other
 * tags get a short punch rotation. The deactivated flag stays set after a hit until
 * Deactivate(false) is called, and SwitchToIdle clears the hit flag and restarts the pulse.
 */
using UnityEngine;
using DG.Tweening;

namespace Arcade
{
	public class BarrierController : MonoBehaviour {
		public int frequency;
		/// <summary>
		/// Set in Start when the tag is TreeHole, and can also be set from the Inspector.
		/// </summary>
		public bool tree_hole = false;
		public bool deactivated;
		/// <summary>
		/// True while a punch rotation runs, so a second hit cannot stack another punch on top of
		/// it.
		/// </summary>
		private bool isTweened;
		// how fast animation will be for animated baniers
		private float animSpeed;
		private Vector2 screenBounds;
		// the sprites collection we want to randomly display
		public Sprite[] sprites;
		// the sprite renderer
		private SpriteRenderer rend;
		// animator component
		public Animator anim;

		public AudioClip IdleSound;
		public AudioClip OnHitSound;

		private float scaleX;
		private float scaleY;

		private float timer;

		// does the trick of pausing 
		public void PauseAnimation(bool pause){
			if(anim != null){
				if(pause){
					anim.speed = 0;
				}else{
					// Resumes at the base speed captured in Start, not at any boosted speed from
					// UpdateSpeed, so the boost is gone until UpdateSpeed runs again.
					anim.speed = animSpeed;
				}
			}
		}
		public void UpdateSpeed(float speed)
		{
			if (anim != null) {
				if (!tag.Equals("Fire")) {
					// Scales the base speed by (1 + speed): a base of 1 and a speed of 0.5 give
					// 1.5. Fire barriers keep the base speed.
					anim.speed = animSpeed + animSpeed * speed;
				} 
				else 
				{
					anim.speed = animSpeed;
				}
			}
		}
		public void PlayIdleSound()
		{
			if (IdleSound != null) {
			}
		}

        // Use this for initialization
        public void Start()
        {         
			// Non-Star obstacles read their base scale from the root transform and pulse slowly,
			// taking 1.8 to 2.2 seconds for each grow or shrink.
			if (!this.tag.Equals("Star")) {
				scaleX = transform.localScale.x;
				scaleY = transform.localScale.y;

				timer = Random.Range (1.8f, 2.2f);

				anim = this.gameObject.GetComponent<Animator> (); 
				// fetching the correspondent renderer, which the first pulse scales
				rend = this.GetComponentInChildren<SpriteRenderer>();
				ActionAnimation (Random.value > 0.5f);
			}
			
			if (tag.Equals("TreeHole")) {
				tree_hole = true;
			}
			if (anim != null) {
				// Captured after the animator is fetched. PauseAnimation and UpdateSpeed use it as
				// the base speed.
				animSpeed = anim.speed;
				anim.enabled = true;
			}
			// fetching the correspondent renderer
			rend = this.GetComponentInChildren<SpriteRenderer>();
			// calculate the screen bounds
			screenBounds.x = GetScreen.left - 0.5f; 
			screenBounds.y = GetScreen.right + 10;
			// Stars read their base scale from the renderer's own transform and pulse faster,
			// taking 0.3 to 0.5 seconds for each grow or shrink.
			if (tag.Equals("Star") && rend != null) {
				scaleX = rend.transform.localScale.x;
				scaleY = rend.transform.localScale.y;
				timer = Random.Range (0.3f, 0.5f);
				ActionAnimation (Random.value > 0.5f);
			}
		}

		private void ActionAnimation(bool direction){
			if (direction) {
				// Each tween ends by starting the opposite one, so the chain never stops: a base
				// scale of 2 gives targets of 2.2 and 1.8 in turn. It tweens rend.transform, so
				// rend must be found before the first call.
				rend.transform.DOScale (new Vector2 (scaleX + scaleX * 0.1f, scaleY + scaleY * 0.1f), timer).SetEase (Ease.Linear).OnComplete (() => {
					ActionAnimation (!direction);
				});
			} else {
				rend.transform.DOScale (new Vector2 (scaleX - scaleX * 0.1f, scaleY - scaleY * 0.1f), timer).SetEase (Ease.Linear).OnComplete (() => {
					ActionAnimation (!direction);
				});
			}
		}


		public void SwitchToIdle()
		{
			if (this.tag.Equals ("Parrot")) {
				Vector3 pos = transform.position;
				pos.x = -20;
				transform.position = pos;
			}
			HitDetected (false);
			ActionAnimation (Random.value > 0.5f);
		}
		public void HitDetected(bool param)
		{
			if (anim != null) {
				anim.SetBool ("HitDetected", param);
			}
		}
		// sets the sprite
		public void UpdateSprite()
		{
			// make sure we have at least one sprite in the collection
			if (sprites.Length > 0) {
				// display a random index from the collection
				rend.sprite = sprites [Random.Range (0, sprites.Length)];
			}
		}
		public void Deactivate(bool param){
			deactivated = param;
		}
		public void OnTriggerEnter2D(Collider2D Hit) 
		{
			// Only Player contacts count. Deactivate(true) runs first, so further trigger entries
			// are ignored until the flag is cleared again.
			if (Hit.tag.Equals ("Player"))
                if (!deactivated) {
                    if (OnHitSound != null)
                    {
                    }
                    Deactivate (true);
                    ArcadeController.Instance.BarrierDetected (this.tag);
                    if (this.tag == "TreeHole") {
                    }
                    if
                        (this.tag.Equals ("Water") || this.tag.Equals ("Pumpkin") || this.tag.Equals ("Parrot")) {
                        // update status
                        HitDetected (true);
                    } else if (!isTweened) {
                        if (!this.tag.Equals ("Star")) {
                            isTweened = true;
                            float rotateAngle = 3.5f;
                            if (this.tag.Equals ("TreeHole")) {
                                rotateAngle = 1;
                            }
                            // Punches 3.5 degrees about z (1 degree for TreeHole) over 0.4 s with
                            // 10 vibrations. The completion callback reopens the isTweened gate.
                            transform.DOPunchRotation (new Vector3 (0, 0, rotateAngle), 0.4f, 10, 1).OnComplete (() => {
                                isTweened = false;
                            });
                        } else {
                            // The animator is stopped so it cannot fight the tweens. The star
                            // shrinks to nothing while moving to the StarSprite position, and
                            // PlayStarAnimation is called only when the move completes.
                            anim.enabled = false;
                            transform.DOScale (Vector3.zero, 0.5f);
                            transform.DOMove(ArcadeController.Instance.StarSprite.position, 0.5f).OnComplete(()=>{
                                ArcadeController.Instance.PlayStarAnimation();
                            });

                        }
                    }
                }

		}
	}
}
