/*
 * Drives one bike rider, either the player or an AI opponent, through its Rigidbody2D and its
 * BicycleScript. Init must run first: it caches the body, places the rider off screen and sets
 * motor torque. Update finds the ground with wheel raycasts, caps the horizontal speed, and turns
 * the player's clicks into jumps. Process, called from outside, steers opponent speed and random
 * jumps and runs the barrier anti-stuck countdown, while Move pushes the bike forward. Delayed
 * jumps and value tweens are kept in TweensToKill so that Release can kill them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class PlayerParams : MonoBehaviour
{
    public float velocityModifyer = 0.2f;
    public float allowedDistance = 9f;
    /// <summary>
    /// With maxJumpDelay this bounds the random wait before an opponent jumps at a Detector;
    /// Process also tweens this value while the opponent leads.
    /// </summary>
    private float minJumpDelay = 0.3f; // задержка перед прыжком
    private float maxJumpDelay = 1f;

	public float jumpForce;
	public float doubleJumpForce;
	public float maxSpeed;

	/// <summary>
	/// canJump and doubleJump hold the jump state: landing sets canJump true and doubleJump false,
	/// the first Jump sets doubleJump, and the second Jump clears both until the next landing.
	/// </summary>
	private bool canJump;
	private bool doubleJump;
	private bool isGrounded;
	private bool hitBarrier;
    private bool opponent;
	private bool velocityChange;
	private bool groundedNow;
	private bool slowDown;

    private float distToGround = 2.0f; // до поверхности
    /// <summary>
    /// Multiplies the player's push force and the speed cap in LimitVelocity; ModifyMotorTorque
    /// keeps it within 0..1, or 0..1.2 with forsage, and Move recomputes it for opponents.
    /// </summary>
    private float motorForce = 1.0f;

    private int hitCount;
	/// <summary>
	/// Instance ID of the last trigger entered, so staying on or re-entering the same object does
	/// not repeat its effect; Init resets it to 0.
	/// </summary>
	private int hitID;

	private float distance;
	private float acceleration = 0f;
	
	public int ID;
	private float leadOverPlayer;
	private float randomJump;
	public bool inactive;

	private Vector2 savedSpeed;
    private Vector3 DefaultPlayerOutScreenPos = new Vector3(-20f, -1.53f, 0f);//для старта
	private Vector3 tmpv3;

	private RaycastHit2D hit_result;

	public LayerMask Ground;
	public LayerMask Barriers;

	public Transform CenterOfMass;
	public Transform DistanceChecker;
	public Transform playerTransform;
	public Rigidbody2D rigidbody_component;
	private JointMotor2D motortmp;
	private  JointMotor2D motor_zero;
	

	public Transform[] WheelsT;
	public HingeJoint2D[] Motors;
    public Animator PedalsA;
	public Animator EyesA;
    public MouthAnimationScript MouthController;

    public SpriteOrdering SpriteOrderer;

	 public SpriteRenderer bike_lights;

	public AudioClip jumpSound;
	public AudioClip selfSound;
	public AudioClip playerJump;

	private bool limitVel = true;
	private int hitDuration = 30;//hitDuration*0.02 seconds + jump_frequency*...

	private float lastClick;
	private float groundCheckLength = 0.5f;

	private float max_velocity = 3.5f;

    private BicycleScript m_BicycleScript;
    private float dist;
    private bool isEndMove;
    /// <summary>
    /// Holds delayed jump calls and the jump-delay tween so Release can kill them before the rider
    /// is reused.
    /// </summary>
    private List<Tween> TweensToKill = new List<Tween>();

    void Start()
	{
        m_BicycleScript = gameObject.GetComponent<BicycleScript>();
	}

	void OnTriggerEnter2D (Collider2D coll)
	{
		// Only a change of object counts, so the same object triggers again only after a different
		// one has been entered.
		if(hitID != coll.gameObject.GetInstanceID())
		{
			hitID = coll.gameObject.GetInstanceID();

            if (coll.tag.Equals("Detector") && opponent && !inactive)
			{
				// The true argument makes the delayed jump ignore Time.timeScale.
				TweensToKill.Add(DOVirtual.DelayedCall(UnityEngine.Random.Range(minJumpDelay, maxJumpDelay), ()=> 
                {
                    DelayedJump(false);
                },true));
			}

			if(coll.tag.Equals("Barrier") && hitBarrier == false)
			{
				// Stopping dead and arming hitBarrier hands control to the anti-stuck countdown in
				// Process.
				rigidbody_component.velocity = Vector2.zero;
				hitCount = 0;
				hitBarrier = true;

				if(!opponent)
					AudioController.PlaySound("Stolknovenie", AudioController.StreamGroup.FX, 1, false, 1);
			}
		}

	}

	/// <summary>
	/// Changes motorForce only while grounded. Example: at 1.0 with forsage, adding 0.5 clamps to
	/// 1.2, and without forsage it clamps to 1.0.
	/// </summary>
	public void ModifyMotorTorque(float amount,bool forsage){
		if(isGrounded){
			motorForce += amount;
			if(forsage == false){
				if(motorForce > 1.0f)
				{
					motorForce = 1.0f;
				}
				if(motorForce < 0.00f)
				{
					motorForce = 0.00f;
				}
			}
			else{
				if(motorForce > 1.2f)
				{
					motorForce = 1.2f;
				}
				if(motorForce < 0.00f)
				{
					motorForce = 0.00f;
				}
			}
		}
	}

	void Update()
	{
		groundedNow = false;
		// The rider counts as grounded if any wheel's short downward ray hits the ground layer at
		// a positive distance.
		for(int i = 0; i < WheelsT.Length;++i) //проверяем все колеса на предмет соприкосновения с землей
		{
			Debug.DrawRay(WheelsT[i].position, -Vector2.up * groundCheckLength, Color.red);
			groundedNow = groundedNow || Physics2D.Raycast(WheelsT[i].position, -Vector2.up, groundCheckLength, RunnerController.Instance.GroundLayer).distance > 0;
		}
		
		// Only on the airborne-to-grounded transition: rotation is unlocked and both jumps are
		// restored.
		if(!isGrounded && groundedNow)
		{
            rigidbody_component.fixedAngle = false;
			canJump = true; doubleJump = false;
		}

        if (!isGrounded && groundedNow)
        {
            m_BicycleScript.RidingAfterJump();
        }

        isGrounded = groundedNow;

		LimitVelocity();

        if (!opponent && RunnerController.Instance.Move) 
        {
            // Clicks less than 0.2 s apart are ignored; the click's world x only chooses the flip
            // direction of a second jump.
            if ((Input.GetMouseButtonDown(0)) && (Time.time - lastClick > 0.2f))
            {
                lastClick = Time.time;
                Jump(Camera.main.ScreenToWorldPoint(Input.mousePosition).x);
            }
        }
	}

	public void Process()
	{
        // For the player, maxSpeed keeps the highest forward speed seen so far.
        if (rigidbody_component.velocity.x > maxSpeed && !opponent) {
            maxSpeed = rigidbody_component.velocity.x;
        }

		// In this mode each grounded call drains 0.002, so a 1.2 boost falls back to 1.0 after 100
		// calls and keeps falling toward 0.
		if(!opponent && RunnerController.Instance.IsRaceStarted() && isGrounded && RunnerController.Instance.GetMode() ){//swich gamemode
			ModifyMotorTorque(-0.002f, true);
		}

        if (opponent && !inactive && RunnerController.Instance.RaceStarted())
        {
			// During a velocity change, acceleration runs down by 0.001 per call; once below zero
			// it resets to 1 and the change ends. Starting from 0.9, that takes about 901 calls.
			if(velocityChange) 
			{
				if(acceleration < 0f)
				{
					acceleration = 1f;
					velocityChange = false;
				}
				else
					acceleration -= 0.001f;
			}

            // Catch-up speed for opponents behind the player, e.g. 16 units behind gives
            // acceleration 1.5, and 2 units behind gives 0. It waits while the velocityChange
            // block above lets its own acceleration run down.
            dist = RunnerController.Instance.GetPlayerTransform().position.x-playerTransform.position.x;
            if (!velocityChange)
            {
                if (dist>15)
                {
                    acceleration = 1.5f;
                }else if (dist>7)
                {
                    acceleration = 1;
                }else if (dist>3)
                {
                    acceleration = 0.3f;
                }else
                {
                    acceleration = 0;
                }
            }

			// A random jump needs rotation.z above -0.19 and the time modulo randomJump within
			// 0.012, which hits near each multiple of randomJump. After the jump there is a 2.5%
			// chance (0.5 out of 20) of a follow-up DelayedJump one second later, and then the
			// period is re-rolled to 2..5 s.
			if(playerTransform.rotation.z > -0.19f && (Time.time%randomJump) < 0.012f )
			{
				Jump(0);
				if(UnityEngine.Random.Range(0f, 20f) < 0.5f)
				{
					TweensToKill.Add(DOVirtual.DelayedCall(1, ()=> 
                    {
                        DelayedJump(true);
                    },true));
				}
				randomJump = UnityEngine.Random.Range(2f, 5f);
			}

			// Speed steering only works between 25 units past the start and 25 units before the
			// finish; outside that span, acceleration is zeroed.
			if(playerTransform.position.x < RunnerController.Instance.FinishF.position.x - 25
				&& playerTransform.position.x > RunnerController.Instance.StartF.position.x + 25 )
			{
				leadOverPlayer = playerTransform.position.x - RunnerController.Instance.GetPlayersPosX();
				if(velocityChange == false  && (RunnerController.Instance.GetMode()))
				{
					// When the gap passes allowedDistance, the opponent slows if ahead and speeds
					// up if behind. Example: modifier 0.2, 10 units ahead, acceleration 0.9, so
					// Move gives motorForce 1 - 0.2*0.9 = 0.82.
					if(Mathf.Abs(leadOverPlayer) > allowedDistance)
					{
						velocityChange = true;
						velocityModifyer = leadOverPlayer > 0 ? Mathf.Abs(velocityModifyer) * (-1) : Mathf.Abs(velocityModifyer);
						acceleration = UnityEngine.Random.Range(0.8f, 1f);
					}
				}
				else
				{
                    if (leadOverPlayer > 5 && !slowDown)
                    {
                        slowDown = true;
                        // When ahead by more than 5, minJumpDelay is tweened from maxJumpDelay
                        // down to its current value over leadOverPlayer seconds; slowDown stops this
                        // from starting again while it runs.
                        TweensToKill.Add(DOVirtual.Float(maxJumpDelay, minJumpDelay, leadOverPlayer, (val) => minJumpDelay = val).OnComplete(() => slowDown = false));
                    }
                }
			}
			else
			{
				acceleration = 0;
			}
        }

		CheckIfGrounded();

		// The player is held for hitDuration*0.5 = 15 calls and an opponent for 30. Horizontal
		// speed is zeroed each call, and hitBarrier clears when hitCount+1 reaches the limit.
		if(hitBarrier)//anti stuck
		{
			if(hitCount < hitDuration*(!opponent? 0.5f : 1f))
			{
				rigidbody_component.velocity = Vector2.up*rigidbody_component.velocity.y;

				if(hitCount + 1 == hitDuration*(!opponent? 0.5f : 1f))
				{
					hitBarrier = false;
				}
				else
				{
					hitCount += 1;
				}
			}
		}
	}

	private void LimitVelocity ()
	{
		if(limitVel)
		{
			tmpv3 = rigidbody_component.velocity;
			// Negative x speed becomes 0, so the bike never rolls back. The cap is 3.5 at
			// motorForce 1 and 4.2 at 1.2.
			tmpv3.x = Mathf.Clamp(tmpv3.x, 0, max_velocity * motorForce);
			rigidbody_component.velocity = tmpv3;
		}
	}

	/// <summary>
	/// value is in 0..255 and becomes alpha, faded over one second; pedals and wheels are stopped
	/// first.
	/// </summary>
	public void SetBikeLights(float value) {
        m_BicycleScript.SetPedalSpeed(0, false);
        m_BicycleScript.SetWheelSpeed(0);
        bike_lights.DOFade(value / 255f, 1f);
    }

	public void StartMove() {
        m_BicycleScript.StartMove();
    }

    public void SetBicycleSpeed (float speed) {
        m_BicycleScript.SetPedalSpeed(speed, true);
    }

    public void StopMove()
    {
        // Only the first call reaches EndMove, since nothing here clears isEndMove.
        if (!isEndMove)
        {
            isEndMove = true;
            m_BicycleScript.EndMove();
        }
    }

    /// <summary>
    /// An inactive rider is only deactivated. An active one is placed step units left of the screen
    /// edge, and its first random jump period is 15..75 s.
    /// </summary>
    public void Init(bool isOpponent, bool inactive, string rider, string bicycle, int index, float step)//defoult settings
	{
		slowDown = false;

		bike_lights.DOFade(0f, 0f);
		hitID = 0;
        DefaultPlayerOutScreenPos.x = GetScreen.left-step;
        playerTransform = transform;
		rigidbody_component = gameObject.GetComponent<Rigidbody2D>();
		this.inactive = inactive;
		if(inactive == false)
		{
			gameObject.SetActive(true);

			randomJump = UnityEngine.Random.Range(1f, 5f)*15f;
			
			tmpv3 = DefaultPlayerOutScreenPos;//по идее один раз и навсегда
			playerTransform.position = tmpv3; 

			rigidbody_component.centerOfMass = CenterOfMass.localPosition;
			motortmp = Motors[0].motor;
			motor_zero = motortmp;
			motor_zero.motorSpeed = 0;

			opponent = isOpponent;

            // Calling Start covers an Init that runs before Unity has called Start.
            if (m_BicycleScript == null) {
                Start();
            }
            if (m_BicycleScript != null) {
                if (isOpponent) {
                    m_BicycleScript.SetBicycleSkin(bicycle, UnityEngine.Random.Range(0, DataScript.Instance.m_Colors.Length));
                } else {
                    m_BicycleScript.SetBicycleSkin(bicycle, DataScript.Instance.m_BicycleColorID);
                }
                m_BicycleScript.SetRiderSkin(rider, index);
            }

			// Bikes with several motors get 30 torque. Single-motor bikes get 12, except opponents
			// outside the GetMode mode, which get 11.5..12.5.
			if(Motors.Length > 1)
			{
				motortmp.maxMotorTorque = 30f;
			}
			else{
				motortmp.maxMotorTorque = RunnerController.Instance.GetMode() ? 12f : (opponent? UnityEngine.Random.Range(11.5f, 12.5f) : 12f);
			}
			Motors[0].motor = motortmp;

            if (SpriteOrderer != null) 
            {
                SpriteOrderer.ChangeOrder(isOpponent, false);
            }

            FixAngle();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Opponents recompute motorForce from the steering values, while the player's push is scaled
	/// by motorForce. The force is applied along the bike's facing only when grounded, and 0 stops
	/// the bike dead. Pedal speed is 0.3 times x speed, so 3.5 gives 1.05.
	/// </summary>
	public void Move(float velocity)//просто force - толкаем
	{
		if(inactive == false)
		{
			if(opponent)
				motorForce = 1 + velocityModifyer * acceleration;
				
			if(opponent == false)
				velocity *= motorForce;
			
			// Re-syncs the center of mass whenever the CenterOfMass transform has moved.
			if(!rigidbody_component.centerOfMass.Equals(CenterOfMass.localPosition))
			{ 
				rigidbody_component.centerOfMass = CenterOfMass.localPosition;
			}
			
			if(isGrounded == true)
			{
                rigidbody_component.AddForce(playerTransform.TransformDirection(Vector3.right) * velocity);
				
				if(velocity == 0)
				{
					rigidbody_component.velocity = Vector3.zero;
				}
                m_BicycleScript.SetPedalSpeed(rigidbody_component.velocity.x * 3f / 10f, false);
			}
			else
			{
                PedalsA.speed = 0;
            }

            m_BicycleScript.SetWheelSpeed(rigidbody_component.velocity.x * 3f / 10f);
        }
	}

	private void FixAngle()
	{
        playerTransform.DORotate(Vector3.zero, 0.2f);
	}

	private void ResetYspeed()
	{
		tmpv3 = rigidbody_component.velocity;
		tmpv3.y = 0;
		rigidbody_component.velocity = tmpv3;
	}

	/// <summary>
	/// Tilts the bike to 10 degrees after 0.1 s, then locks its rotation. It keeps 7/8 of
	/// horizontal speed (4 becomes 3.5), clears vertical speed and pushes up by jumpForce.
	/// </summary>
	public void SingleJump()
	{
		tmpv3 = Vector3.zero;
		tmpv3.z = 10f;

        playerTransform.DORotate(tmpv3, 0.5f).SetDelay(0.1f).OnComplete(() =>
            {
                rigidbody_component.fixedAngle = true;
            });

        tmpv3 = rigidbody_component.velocity;
        tmpv3.y = 0;
        tmpv3.x *= 0.875f;
        rigidbody_component.velocity = tmpv3;

        tmpv3 = Vector3.zero;
        tmpv3.y = jumpForce;
        GetComponent<Rigidbody2D>().AddForce(tmpv3);

        if (!opponent) {
            AudioController.PlaySound("Jump1", AudioController.StreamGroup.FX, 1f, false, 1f);
        }

        if (playerJump) {
            if (opponent) {
                // The audible window is the camera half-width plus 2 on each side. With width 20
                // and camera x 100, it runs from 88 to 112.
                tmpv3.x = RunnerController.Instance.ActionCam.position.x + GetScreen.width / 2 + 2;
                tmpv3.y = tmpv3.x - GetScreen.width - 4;

                if (playerTransform.position.x > tmpv3.y && playerTransform.position.x < tmpv3.x) {
                   AudioController.PlaySound(jumpSound, AudioController.StreamGroup.FX, -1, false, 1f);
                }
            } else {
                AudioController.PlaySound(playerJump, AudioController.StreamGroup.FX, -1, false, 1f);
            }
        }
    }

	public void DoubleJump(float xPos)
	{
		float angle = 0;
		tmpv3 = rigidbody_component.velocity;
		tmpv3.y = 0;
		rigidbody_component.velocity = tmpv3;

        // A positive xPos spins the bike by -340 degrees and any other value by +370, added
        // locally over 0.6 s after 0.2 s.
        if (xPos > 0)
        {
            angle = -340;
        }
        else
        {
            angle = 370;
        }
        
        playerTransform.DORotate(new Vector3(0, 0, angle), 0.6f, RotateMode.LocalAxisAdd).SetDelay(0.2f).OnComplete(() =>
            {
                rigidbody_component.fixedAngle = true;
            });

		tmpv3 = Vector3.zero;
		tmpv3.y = doubleJumpForce;
		rigidbody_component.AddForce(tmpv3);

        tmpv3.x = RunnerController.Instance.ActionCam.position.x + GetScreen.width/2  + 2;
        tmpv3.y = tmpv3.x - GetScreen.width - 4;

        if (selfSound != null)
        {
            // The player always hears the double jump; an opponent is heard only inside the camera
            // window.
            if ((playerTransform.position.x > tmpv3.y && playerTransform.position.x < tmpv3.x) || !opponent)
            {
                AudioController.PlaySound(selfSound, AudioController.StreamGroup.FX, -1, false, 1f);
            }
        }
    }


	public void CheckIfGrounded()
	{
		hit_result = Physics2D.Raycast(playerTransform.position, -Vector2.up, distToGround, Ground);
		
		distance = hit_result.point.y - playerTransform.position.y;

		// A ground hit less than 2 units below the rider, measured from the ray's hit point,
		// unlocks rotation.
		if(distance > -2){
			rigidbody_component.fixedAngle = false;
		}

		// An opponent that has used one jump and is falling onto a Barrier within 1 unit fires its
		// second jump in a random direction.
		if(opponent == true && doubleJump == true){

			if(rigidbody_component.velocity.y < 0){
				Debug.DrawRay(playerTransform.position, -Vector2.up * 1f, Color.cyan);
				hit_result = Physics2D.Raycast(playerTransform.position, Vector3.down, 1f, Barriers);

				if(hit_result.collider && hit_result.collider.tag.Equals("Barrier"))
				{
					Jump(UnityEngine.Random.value - 0.5f);
				}
			}

		}	
	}

	/// <summary>
	/// The first call disables the motors and does a single jump; the second does the double jump
	/// and blocks jumping until landing.
	/// </summary>
	public void Jump(float xPos)
	{
        if (canJump)
        {
            ResetYspeed();
            if (!doubleJump)
            {
                doubleJump = true;
                foreach (var motor in Motors)
                {
                    motor.useMotor = false;
                }
                SingleJump();
                m_BicycleScript.Jump();
            }
            else 
            {
                if (!opponent) {
                    string laugh = DataScript.Instance.GetLaughing();
                    m_BicycleScript.Say(laugh);
                    AudioController.PlaySound(laugh, AudioController.StreamGroup.FX, 1, false, 1);
                }
                canJump = false;
                doubleJump = false;
                DoubleJump(xPos);
                MouthController.PlayJumpAnimation();
            }
        }
    }

    /// <summary>
    /// The random variant needs rotation.z above -0.2. No jump happens within 15 units of the
    /// finish. The random variant has a 1 in 10 chance (Range(0,10) returns 9) of a second call 0.2
    /// s later.
    /// </summary>
    private void DelayedJump(bool random = false) {
        if ((random && playerTransform.rotation.z > -0.2f) || !random) {
            if (playerTransform.position.x < RunnerController.Instance.FinishF.position.x - 15f) {
                // A random xPos in -1..1 picks the flip direction.
                Jump(UnityEngine.Random.Range(-1f, 1f));
                if ((random && UnityEngine.Random.Range(0, 10) > 8)) {
                    TweensToKill.Add(DOVirtual.DelayedCall(0.2f, () => 
                    {
                        DelayedJump(false);
                    }, true));
                }
            }
        }
    }

	/// <summary>
	/// Gives the same jump reset as a landing seen in Update, but without RidingAfterJump.
	/// </summary>
	public void Grounded()//collider of ground trigger
	{
		isGrounded = true;
		canJump = true; doubleJump = false;

		rigidbody_component.fixedAngle = false;
	}

    /// <summary>
    /// Restores sprite order for active riders and kills every pending tween so no late jump fires.
    /// </summary>
    public void Release()
    {
        if (!inactive && SpriteOrderer != null)
        {
            SpriteOrderer.ChangeOrder(opponent, true);
        }
        foreach (var tween in TweensToKill)
        {
            tween.Kill();
        }
        TweensToKill.Clear();
    }
}
