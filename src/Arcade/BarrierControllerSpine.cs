/*
 * Drives an obstacle built on a Spine skeleton, switching track 0 between a looping Walk, a
 * one-shot Collision and a one-shot Idle. OnEnable finds the skeleton, attaches End and Event
 * handlers, restores a saved tag and starts Walk; OnDisable detaches the handlers, so repeated
 * enable cycles do not stack them. A Player trigger marks the obstacle deactivated, reports its
 * tag to ArcadeController.Instance and plays Collision, and OnEnd decides what follows when an
 * animation finishes. PlayIdleSound and ChekCamera poll the distance to the main camera, so sound
 * and visibility wait until the obstacle is within half a screen width.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using Spine;
using DG.Tweening;

namespace Arcade
{
    public class BarrierControllerSpine : MonoBehaviour
    {
		public int ID;
	    public int frequency;
	    public bool tree_hole = false;
	    public bool deactivated;
		public bool isFixed;
		private bool isTweened;
	    // how fast animation will be for animated baniers
	    private float animSpeed;
	    private Vector2 screenBounds;
	    // the sprites collection we want to randomly display
	    public Sprite[] sprites;
	    // the sprite renderer
	    private SpriteRenderer rend;
	    // animator component
	    public SkeletonAnimation m_SkeletonAnimation;
        public AudioClip IdleSound;
        public AudioClip OnHitSound;

        private bool isIdle;

        // does the trick of pausing 
        public void PauseAnimation(bool pause)
		{
            // Resuming restores the time scale captured in Start.
            m_SkeletonAnimation.timeScale = pause ? 0 : animSpeed;
		}

	    public void UpdateSpeed(float speed)
	    {
		    
	    }
        public IEnumerator PlayIdleSound()
        {
            // After a 1 s delay, polls at random 0.1 to 0.6 s intervals until the obstacle is
            // within half a screen width of the camera. Vector2.Distance ignores the z
            // coordinates.
            yield return new WaitForSeconds(1f);
            float dist = Vector2.Distance(this.gameObject.transform.position, Camera.main.transform.position);

                while (dist > GetScreen.width/2)
                {
                    yield return new WaitForSeconds(Random.Range(0.1f, 0.6f));
                    dist = Vector2.Distance(this.gameObject.transform.position, Camera.main.transform.position);
                }



                AudioController.PlaySound(IdleSound, AudioController.StreamGroup.FX, -1f, false, 1f);
                // The second play needs the obstacle to still be at least 1 unit inside that half
                // width after a 1.5 to 3 s wait.
                yield return new WaitForSeconds(Random.Range(1.5f, 3f));
            
            dist = Vector2.Distance(this.gameObject.transform.position, Camera.main.transform.position);
            if (dist < GetScreen.width/2 - 1)
            {
                AudioController.PlaySound(IdleSound, AudioController.StreamGroup.FX, -1f, false, 1f);
            }
        }

        private IEnumerator ChekCamera()
        {
            float dist = Vector2.Distance(this.gameObject.transform.position, Camera.main.transform.position);
            // The mesh stays hidden while the obstacle is far from the camera. It is shown only
            // after Idle has been set and 0.05 s has passed, so it appears already in its Idle
            // pose.
            m_SkeletonAnimation.GetComponent<MeshRenderer>().enabled = false;
            while (dist > GetScreen.width/2)
            {
                yield return new WaitForSeconds(0.2f);
                dist = Vector2.Distance(this.gameObject.transform.position, Camera.main.transform.position);
            }
            // Idle does not loop; when it ends, OnEnd switches to a looping Walk.
            m_SkeletonAnimation.state.SetAnimation(0, "Idle", false);
            m_SkeletonAnimation.timeScale = 1;
            yield return new WaitForSeconds(0.05f);
            m_SkeletonAnimation.GetComponent<MeshRenderer>().enabled = true;
        }

        void OnEnd(TrackEntry trackEntry)
        {
            // After Collision, every tag except Duck, Tree and Grass resumes a looping Walk; those
            // three stay on their collision animation.
            if (trackEntry.animation.name == "Collision")
            {
                if (this.gameObject.tag != "Duck" && this.gameObject.tag != "Tree" && this.gameObject.tag != "Grass")
                {
                    m_SkeletonAnimation.state.SetAnimation(0, "Walk", true);
                }
                if (this.gameObject.tag == "Tree")
                {
                    // A hit Tree becomes Log, so the tag reported on its next hit changes. m_tag
                    // keeps Tree so that OnEnable puts the original tag back when the object is
                    // enabled again.
                    this.gameObject.tag = "Log";
                    m_tag = "Tree";
                }
            }
            else if (trackEntry.animation.name == "Walk" && this.gameObject.tag == "Rock")
            {
                // Track 1 holds the looping Collision that HitDetected starts for a Rock, so it is
                // cleared here.
                m_SkeletonAnimation.state.ClearTrack(1);
            }
            else if (trackEntry.animation.name == "Idle")
            {                                    
                    m_SkeletonAnimation.state.SetAnimation(0, "Walk", true);                
            }


        }

        // Use this for initialization
        public void Start()
        {

            if (tag.Equals("TreeHole")) {              
                tree_hole = true;
            }

            if (m_SkeletonAnimation != null)
            {
                // The base time scale that PauseAnimation restores when resuming.
                animSpeed = m_SkeletonAnimation.timeScale;
            }
            // fetching the correspondent renderer
            rend = GetComponent<SpriteRenderer>();
            // calculate the screen bounds
            screenBounds.x = GetScreen.left - 0.5f;
            screenBounds.y = GetScreen.right + 10;
        }

        private void OnEnable()
        {
            if (m_SkeletonAnimation == null)
            {
                // The skeleton must exist on this object or one of its children, because the
                // following lines use it unconditionally.
                m_SkeletonAnimation = this.gameObject.GetComponent<SkeletonAnimation>();
                if (m_SkeletonAnimation == null)
                {
                    m_SkeletonAnimation = this.gameObject.GetComponentInChildren<SkeletonAnimation>();
                }
            }
            if (m_SkeletonAnimation.state == null)
            {
                // Builds the animation state now if the skeleton has not initialised yet, so the
                // handlers below have a state to attach to.
                m_SkeletonAnimation.Initialize(false);
            }
            m_SkeletonAnimation.state.End += OnEnd;
            m_SkeletonAnimation.state.Event += OnEvent;
            if (m_tag != null)
            {
                // Restores the tag saved when a Tree turned into a Log.
                gameObject.tag = m_tag;

            }
            // Every enable restarts on a looping Walk. The idle sound loop starts only when a clip
            // is assigned.
            m_SkeletonAnimation.state.SetAnimation(0, "Walk", true);
            if (IdleSound != null)
            {
                StartCoroutine(PlayIdleSound());
            }
        }
        private void OnDisable()
        {
            m_SkeletonAnimation.state.End -= OnEnd;
            m_SkeletonAnimation.state.Event -= OnEvent;
        }
        private void OnEvent(TrackEntry trackEntry, Spine.Event e)
        {
            if (e.data.name == "WingEvent")
            {
                // Plays the event particle when the skeleton fires its WingEvent.
                m_EventParticle.Play();
            }
        }

		public void SwitchToIdle()
        {
            if (this.tag.Equals("Parrot"))
            {
                Vector3 pos = transform.position;
                pos.x = -20;
                transform.position = pos;
            }
            
        }
        public void HitDetected(bool param)
        {
            if (param)
            {
                if (this.gameObject.tag == "Rock")
                {
                    // Rocks play a looping Collision on track 1, on top of their track 0
                    // animation; OnEnd clears track 1 later.
                    m_SkeletonAnimation.state.SetAnimation(1, "Collision", true);
                }
                else
                {
                    // Other tags replace Walk with a single Collision and, if a hit particle is
                    // assigned, activate and play it.
                    m_SkeletonAnimation.state.SetAnimation(0, "Collision", false);
                    if (m_Particle != null)
                    {
                        m_Particle.SetActive(true);
                        m_Particle.GetComponent<ParticleSystem>().Play();
                    }
                }
            }else if (this.gameObject.tag != "Water"){
                m_SkeletonAnimation.state.SetAnimation(0, "Walk", true);
            }
        }

        public GameObject m_Particle;
        public ParticleSystem m_EventParticle;
        // sets the sprite
        public void UpdateSprite()
	    {
		    // make sure we have at least one sprite in the collection
		    if(sprites.Length > 0)
		    {
                // display a random index from the collection
                rend.sprite = sprites[Random.Range(0, sprites.Length)];
		    }
            // Non-Water obstacles resume Walk. Water instead waits for the camera in ChekCamera
            // before playing Idle.
            if (this.gameObject.tag != "Water")
            {
                m_SkeletonAnimation.state.SetAnimation(0, "Walk", true);
            }
            else
            {
                StartCoroutine(ChekCamera());
            }

        }

	    public void Deactivate(bool param){
		    deactivated = param;
	    }

        /// <summary>
        /// Null until a Tree finishes its Collision; after that it holds Tree.
        /// </summary>
        string m_tag;
	    public void OnTriggerEnter2D(Collider2D Hit) 
	    {
		    if (Hit.tag.Equals ("Player"))
			    if (!deactivated) {
				    // Deactivated first, so further Player entries are ignored until
				    // Deactivate(false) is called.
				    Deactivate (true);
				    ArcadeController.Instance.BarrierDetected (this.tag);
				    HitDetected (true);			
			    }

	    }
    }
}
