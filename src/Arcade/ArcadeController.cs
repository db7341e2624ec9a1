/*
 * Runs an endless side-scrolling bicycle run. Start calls Init, which builds the player and the
 * barrier and star pools once, then resets speed, lives, labels and positions. Each frame, Update
 * checks the wheels for ground, scrolls parallax layers, barriers and stars leftward by velocity
 * times a per-layer factor, spawns pooled objects ahead of the right screen edge, and raises the
 * speed at distance steps. A pooled object counts as free once its x reaches -12, where it stops
 * moving. Taps reach the jump method, and collision reports arrive through BarrierDetected, which
 * either takes a life or counts a star, then switches scene after a delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FenveFen;
using UnityEngine;
using UnityEngine.UI;
using Screen = UnityEngine.Screen;

namespace Arcade
{
    /// <summary>
    /// Scene controller for the arcade run; Awake stores it in the static Instance so other scripts
    /// can reach it.
    /// </summary>
    public class ArcadeController : MonoBehaviour
    {
        /// <summary>
        /// BicycleScript treats a non-null value as arcade mode, which changes how it sets the
        /// speed of the rider's body parts.
        /// </summary>
        public static ArcadeController Instance;
        public GameObject self;
        public EffectsScript m_Effects;
        /// <summary>
        /// World units per second before the per-layer parallax factor; Init sets it to minVelocity
        /// and IncreaseSpeed raises it toward maxVelocity.
        /// </summary>
        public float velocity = 10f;
        /// <summary>
        /// Ground line. Init puts ground barriers 0.25 above it (-3.05) and logs 0.15 below it
        /// (-3.45).
        /// </summary>
        private float landPos = -3.3f;
        public float jumpHeight;
        public float doubleJumpHeight;

        private Animator anim_tmp;
        private BicycleScript m_BicycleScript;
        public bool move;

        /// <summary>
        /// Barrier spacing range; GetBarrier scales both ends by velocity / minVelocity, so gaps
        /// widen as the run speeds up.
        /// </summary>
        private float minBarrierInterval = 18;
        private float maxBarrierInterval = 30;

        /// <summary>
        /// Base star spacing; StarsSpawn adds further terms that grow with velocity.
        /// </summary>
        private float minStarsInterval = 0.5f;
        private float maxStarsInterval = 3;

        private float minVelocity = 10;
        private float maxVelocity = 26;
        /// <summary>
        /// IncreaseSpeed adds this while velocity is below maxVelocity, so going from 10 to 26
        /// takes 32 steps.
        /// </summary>
        private float velocityShiift = 0.5f;

        private bool initiated;
        /// <summary>
        /// Set when the last life is lost or the star goal is reached; it stops movement in Update
        /// and makes BarrierDetected ignore later reports.
        /// </summary>
        private bool gameOver;
        private bool carrier;
        /// <summary>
        /// Ground state from the previous CheckIfGrounded call, compared with the new one to detect
        /// a landing.
        /// </summary>
        private bool onTheGround;
        /// <summary>
        /// Armed by the first jump and cleared by the second jump or by landing.
        /// </summary>
        private bool doubleJump;
        private bool speedIncreased;
        private float newBarrierPointX;

        /// <summary>
        /// Gap between the two tiles of a background layer. A tile wraps once it passes x =
        /// -GroundShift.
        /// </summary>
        private float GroundShift = 19.1f;
        private float groundCheckLength = 0.4f;
        /// <summary>
        /// 1 on the ground and 0 in the air; it multiplies pedal animation speed, so the pedals
        /// stop while airborne.
        /// </summary>
        private float pedalsInAir = 1.0f;
        private float screenRightBound;
        private float distance;
        private float AccDeltaTime;
        private float defaultMenuPos;
        public int starsToOpenCharacter = 30;
        private int HighScore;
        private int starsCollected;
        /// <summary>
        /// Distance between speed-ups. Init overrides this initial value with 50.
        /// </summary>
        private int SpeedUpStep = 100;
        private int lifes_count;
        private bool groundedNow;
        private bool pause = true;
        /// <summary>
        /// Cleared by the second jump and set again on landing, which limits each airtime to two
        /// jumps.
        /// </summary>
        private bool jump = true;
        /// <summary>
        /// Vertical step between consecutive stars; its sign flips at the top and bottom of the
        /// band, so star heights zigzag.
        /// </summary>
        private float starsShift = 1.1f;
        private Vector3 savedPlayerSpeed;
        /// <summary>
        /// Scratch vector shared by the move and spawn methods. Each method fills it and writes it
        /// back before the next one reuses it.
        /// </summary>
        private Vector3 tmp;
        private Sequence playerFade;

        private GameObject player;
        private GameObject wheel;
        private GameObject enemy;
        private GameObject background;
        public Transform[] FirstPlan;
        public Transform[] SecondPlan;
        public Transform[] ThirdPlan;
        public Transform[] Lifes;
        public Transform PauseMenu;
        public Transform StarSprite;
        public Transform m_MaskForStar;
        /// <summary>
        /// Star pool built once in Init. MoveStars walks every entry, parked or not.
        /// </summary>
        private List<Transform> stars;
        /// <summary>
        /// Most recently spawned barrier; GetBarrier measures the next spawn from its x.
        /// </summary>
        private Transform lastBarrier;
        /// <summary>
        /// Most recently placed star; StarsSpawn measures the next star from its position.
        /// </summary>
        private Transform lastStar;
        /// <summary>
        /// Barriers in spawn order, so the head is always the one that leaves the screen first.
        /// </summary>
        public Queue<Transform> ActiveBarriers;
        public Queue<Transform> InactiveStars;
        /// <summary>
        /// One list per barrier prefab, holding that prefab's pooled copies.
        /// </summary>
        private List<List<Transform>> barriers;
        public Collider2D[] ButtonsToDisable;
        public Color col;
        public Sprite[] FirstPlanSprites;
        public Sprite[] SecondPlanSprites;
        private SpriteRenderer StarSR;
        public SpriteRenderer[] FirstPlanSR;
        public SpriteRenderer[] SecondPlanSR;
        public SpriteRenderer[] ObjectsToFade;
        private SpriteRenderer[] backgrounds;
        private Material[] playerSRs;
        public Text StarsLabel;
        public Text Speedometer;
        public Text DistanceLabel;
        public Text HighScoreLabel;
        public Text YourScoreLabel;
        public LayerMask GroundLayer;
        public GameObject m_Bicycle;
        public GameObject starPrefab;
        private List<GameObject> barriersPrefab;
        public List<GameObject> barriersPrefabForLocation1;
        public List<GameObject> barriersPrefabForLocation2;
        public List<GameObject> barriersPrefabForLocation3;
        public List<GameObject> barriersPrefabForLocation4;
        public List<GameObject> barriersPrefabForLocation5;
        public AudioSource BackMusic;
        public AudioSource BarrierSounds;
        public AudioSource PlayerSounds;
        public AudioSource BikeSounds;
        public AudioClip[] Music;
        public AudioClip Jump1;
        public AudioClip Jump2;
        public AudioClip BikeChain;
        public AudioClip PeppaHit;
        public GameObject[] m_PlayerPrefabs;
        public Sprite[] m_PlayerFaces;
        public GameObject m_Pazl;
        public Sprite[] m_Sprites;
        public Sprite[] m_AllBackgroundSprite;
        public GameObject[] m_Stars;
        public Sprite[] m_StarBorders;
        public Sprite[] m_Icons;

        public Text m_StarCounterText;

        public ParticleSystem m_StarFirework;
        public ParticleSystem[] m_StarFireworks;

        public GameObject m_Konfeti;

        public SpriteRenderer[] m_BicyclesParts;
        private SpriteRenderer FullWhiteBlackBicycleSR;
        public SpriteRenderer m_BorderSpriteRenderer;

        private int locationID;
        /// <summary>
        /// Star goal: 35 plus 5 per level, e.g. 50 stars at level 3.
        /// </summary>
        private int m_CountStarsForLevel;

        /// <summary>
        /// Time of the last accepted tap; Update ignores taps that come within 0.25 s of it.
        /// </summary>
        private float lastClick;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            Init();
        }

        /// <summary>
        /// Instantiates under self. With defaultPos the copy goes to pos, which is the origin when
        /// omitted; otherwise it takes the prefab's own position.
        /// </summary>
        private GameObject CreateGameObject(GameObject obj, bool defaultPos = true, Vector3 pos = new Vector3())
        {
            if (!defaultPos)
                pos = obj.transform.position;
            var result = Instantiate(obj, pos, Quaternion.identity);
            result.transform.SetParent(self.transform);
            return result;
        }

        /// <summary>
        /// Starts or restarts a run. Killing all DOTween tweens first stops fades, flips and scale
        /// tweens from a previous run from acting on the objects being reset. Pool and player
        /// creation happen only on the first call; later calls reuse them.
        /// </summary>
        public void Init()
        {
            DOTween.KillAll();

            AudioController.StopSound("hp-8");
            AudioController.StopSound("hp-9");

            TutorialScript.Instance.Init(null, 0, "Tap");
            m_Konfeti.SetActive(true);
            m_Konfeti.transform.localPosition = new Vector3(0.0f, 9.2f, -300.0f);

            // E.g. m_NowLevel 3 gives 35 + 15 = 50 stars to collect.
            m_CountStarsForLevel = 35 + (DataScript.Instance.m_NowLevel * 5);

            FullWhiteBlackBicycleSR = m_BicyclesParts[0].transform.parent.GetComponent<SpriteRenderer>();

            starPrefab = m_Stars[DataScript.Instance.m_LocationID];
            StarSprite.GetComponent<Collider2D>().enabled = true;
            StarSprite.GetComponent<SpriteRenderer>().sprite = m_Icons[DataScript.Instance.m_LocationID];
            m_BorderSpriteRenderer.sprite = m_StarBorders[DataScript.Instance.m_LocationID];

            // Integer division turns the level into a world index. With 10 levels per world,
            // levels 1 to 10 use firework 0 and level 11 uses firework 1.
            m_StarFirework = m_StarFireworks[((DataScript.Instance.m_NowLevel - 1) / DataScript.Instance.m_LevelsOnWorld)];
            m_StarFirework.gameObject.SetActive(true);

            m_StarCounterText.color = DataScript.Instance.m_TextColors[DataScript.Instance.m_LocationID];
            InitBariersPrefab();

            Application.targetFrameRate = 60;

            tmp.x = 4.27f;
            tmp.y = -1.91f;
            tmp.z = 0;

            // One-time setup: player, life faces and object pools survive later Init calls.
            if (initiated == false)
            {
                initiated = true;
                AudioController.SetMusicVolume(0.4f);
                screenRightBound = GetScreen.right;

                player = CreateGameObject(m_Bicycle);
                m_BicycleScript = player.GetComponent<BicycleScript>();
                m_BicycleScript.SetBicycleSkin(DataScript.Instance.BicycleSkins[DataScript.Instance.m_BicycleSkinID],
                    DataScript.Instance.m_BicycleColorID);
                DataScript.Instance.SetRiderSkin(m_BicycleScript);
                m_BicycleScript.StartRiding();
                // Jump nearly freezes most bicycle parts while the body falls into place. The
                // first landing that CheckIfGrounded sees restores them through RidingAfterJump.
                m_BicycleScript.Jump();

                var ID = DataScript.Instance.GetSkinID(DataScript.Instance.m_CharacterID);
                for (int i = 0; i < Lifes.Length; i++)
                {
                    Lifes[i].GetComponent<SpriteRenderer>().sprite = m_PlayerFaces[ID];
                }

                // barrier preparation
                ActiveBarriers = new Queue<Transform>();
                barriers = new List<List<Transform>>();
                // barriers[i][j] is copy j of prefab i, and each prefab's frequency sets its pool
                // size. AreBarriersAvailable hands out these index pairs.
                for (int i = 0; i < barriersPrefab.Count; i++)
                {
                    barriers.Add(new List<Transform>());
                    for (int j = 0; j < barriersPrefab[i].GetComponent<BarrierControllerSpine>().frequency; j++)
                    {
                        barriers[i].Add(CreateGameObject(barriersPrefab[i]).transform);
                    }
                    barriers[i].TrimExcess();
                }
                barriers.TrimExcess();
                // stars preparation
                InactiveStars = new Queue<Transform>();
                stars = new List<Transform>();
                // Star pool size comes from the star prefab's frequency.
                var frequency = starPrefab.GetComponent<BarrierController>().frequency;
                for (int i = 0; i < frequency; i++)
                {
                    stars.Add(CreateGameObject(starPrefab, true, Vector3.left * 10).transform);
                }

                StarSR = StarSprite.GetComponent<SpriteRenderer>();
                playerSRs = player.transform.FindChild("Rider").GetComponent<MeshRenderer>().materials;
            }

            HighScore = PlayerPrefs.GetInt("HighScore");
            velocity = minVelocity;
            SpeedUpStep = 50;
            // The label shows velocity doubled, e.g. 20km/h at the starting velocity of 10.
            Speedometer.text = " speed: " + velocity * 2 + "km/h";
            // Shows stars still needed rather than stars collected.
            StarsLabel.text = string.Empty + (m_CountStarsForLevel - starsCollected);
            Speedometer.enabled = true;
            StarsLabel.enabled = true;
            pause = false;
            gameOver = false;
            speedIncreased = false;
            // Restores physics, which game over switches to kinematic.
            player.GetComponent<Rigidbody2D>().isKinematic = false;
            lifes_count = 3;
            distance = 0;
            DistanceLabel.text = distance + " m";
            // Every star goes back into the free queue. The first one dequeued becomes lastStar,
            // the anchor that StarsSpawn measures from, and is placed half a unit past the right
            // edge at a random height.
            for (int i = 0; i < stars.Count; i++)
            {
                InactiveStars.Enqueue(stars[i]);
            }
            lastStar = InactiveStars.Dequeue();
            tmp = PauseMenu.localPosition;
            tmp.y = 0;
            PauseMenu.localPosition = tmp;
            tmp = lastStar.position;
            tmp.x = screenRightBound + minStarsInterval;
            tmp.y = UnityEngine.Random.Range(-1.5f, 3.5f);
            lastStar.position = tmp;

            player.transform.position = new Vector2(-4.0f, -2.0f);
            // A zero-length rotate tween snaps away any tilt left by a double-jump flip.
            player.transform.DORotate(Vector3.zero, 0.0f);

            // Parks every barrier at x = -12, where MoveBarriers no longer moves it and
            // AreBarriersAvailable treats it as free. Each barrier also gets its lane height from
            // its tag.
            foreach (List<Transform> list in barriers)
            {
                foreach (Transform t in list)
                {
                    tmp = t.position;
                    tmp.x = -12;

                    if (t.tag == "Parrot" || t.tag == "Duck")
                    {
                        tmp.y = 0.25f;
                    }
                    else if (t.tag == "Log")
                    {
                        tmp.y = landPos - 0.4f + 0.25f;
                    }
                    else
                    {
                        tmp.y = landPos + 0.25f;
                    }

                    t.position = tmp;
                }
            }

            var size = new Vector2(0.8f, 0.8f);
            // Pops the three life icons in one after another, 0.5 s each and 1.5 s in all.
            Lifes[0].DOScale(size, 0.5f).OnComplete(() =>
            {
                Lifes[1].DOScale(size, 0.5f).OnComplete(() =>
                {
                    Lifes[2].DOScale(size, 0.5f);
                });
            });

            // Parked barriers are also hidden; only BarrierSpawn shows them again.
            foreach (List<Transform> list in barriers)
            {
                foreach (Transform t in list)
                {
                    t.gameObject.SetActive(false);
                }
            }

            // Seeds the spawn chain: the first copy of a random prefab goes 18 units past the
            // right edge and becomes lastBarrier.
            BarrierSpawn(barriers[UnityEngine.Random.Range(0, barriers.Count - 1)][0], screenRightBound + minBarrierInterval);

            // Offset into m_AllBackgroundSprite that advances by four per world, e.g. 4 for the
            // second world.
            int n = (DataScript.Instance.m_NowLevel - 1) / DataScript.Instance.m_LevelsOnWorld * 4;

            for (int i = 0; i < SecondPlanSR.Length; i++)
            {
                SecondPlanSR[i].sprite = m_AllBackgroundSprite[i + n];
            }

            for (int i = 0; i < SecondPlanSprites.Length; i++)
            {
                SecondPlanSprites[i] = m_AllBackgroundSprite[i + n];
            }

            // Hides the parent of the third (cloud) layer when clouds are off for this location.
            if (!DataScript.Instance.isCloud)
            {
                ThirdPlan[0].parent.gameObject.SetActive(false);
            }

            StartCoroutine(Sound());
        }
        
        /// <summary>
        /// Plays the intro line, then waits for its length plus 0.2 s. The two tutorial lines play
        /// only while the JumpTutorial key is not yet 1. Saving the key in PlayerPrefs keeps them
        /// from repeating in later runs and sessions.
        /// </summary>
        private IEnumerator Sound()
        {
            AudioController.PlaySound("hp-17", AudioController.StreamGroup.FX, 1, false, 1);
            yield return new WaitForSeconds(LanguageAudio.GetSoundByName("hp-17").length + 0.2f);

            if (PlayerPrefs.GetInt("JumpTutorial", 0) == 0)
            {
                AudioController.PlaySound("hp-15", AudioController.StreamGroup.FX, 1, false, 1);
                yield return new WaitForSeconds(LanguageAudio.GetSoundByName("hp-15").length + 2.2f);
                AudioController.PlaySound("hp-16", AudioController.StreamGroup.FX, 1, false, 1);
                PlayerPrefs.SetInt("JumpTutorial", 1);
            }
        }

        /// <summary>
        /// Maps location IDs 0 to 4 to the five prefab lists and to locationID 1 to 5. Any other ID
        /// leaves barriersPrefab and locationID as they were.
        /// </summary>
        private void InitBariersPrefab()
        {
            switch (DataScript.Instance.m_LocationID)
            {
                case 0:
                    locationID = 1;
                    barriersPrefab = barriersPrefabForLocation1;
                    break;

                case 1:
                    locationID = 2;
                    barriersPrefab = barriersPrefabForLocation2;
                    break;

                case 2:
                    locationID = 3;
                    barriersPrefab = barriersPrefabForLocation3;
                    break;

                case 3:
                    locationID = 4;
                    barriersPrefab = barriersPrefabForLocation4;
                    break;

                case 4:
                    locationID = 5;
                    barriersPrefab = barriersPrefabForLocation5;
                    break;
            }
        }

        /// <summary>
        /// Places a pooled barrier at x = whereToSpawn, keeping its lane height. It then resets the
        /// barrier's controller and makes it the new lastBarrier.
        /// </summary>
        private void BarrierSpawn(Transform barrier, float whereToSpawn)
        {
            lastBarrier = barrier;
            if (barrier.tag.Equals("Star"))
            {
                barrier.DOScale(Vector3.one, 0);
                barrier.GetComponent<Animator>().enabled = true;
            }
            barrier.position = new Vector3(whereToSpawn, barrier.position.y);
            barrier.gameObject.SetActive(true);
            var control = barrier.GetComponent<BarrierControllerSpine>();
            control.UpdateSprite();
            if (!control.tree_hole) control.Deactivate(false);
            control.HitDetected(false);
            // Animation speed follows run speed: 0.3 at velocity 10 and 0.78 at the maximum of 26.
            control.UpdateSpeed(velocity / minVelocity * 0.3f);
            // Queue order matches spawn order, which MoveBarriers relies on when it retires only
            // the head.
            ActiveBarriers.Enqueue(barrier);
        }

        /// <summary>
        /// Handles a tap at world x. The first tap needs ground contact and pushes up by
        /// jumpHeight. A second tap, allowed in the air because doubleJump is armed, pushes again
        /// and spins the bike a full turn. Nothing happens while paused.
        /// </summary>
        public void PeppaJump(float xPos)
        {
            if (pause == false)
            {
                if (onTheGround == true || doubleJump == true)
                {
                    if (jump == true)
                    {
                        if (doubleJump == false)
                        {
                            m_BicycleScript.Jump();
                            // ForceMode2D.Force applies the push over one physics step, so
                            // jumpHeight is a force, not a launch velocity.
                            player.GetComponent<Rigidbody2D>()
                                .AddForce(new Vector2(0, jumpHeight), ForceMode2D.Force);
                            doubleJump = true;
                            AudioController.PlaySound("Jump1", AudioController.StreamGroup.FX, 1, false, 1);
                        }
                        else
                        {
                            // A tap right of world x = 0 spins clockwise (-360) and a tap left of
                            // it spins counter-clockwise.
                            var rotate = xPos > 0 ? -360.0f : 360.0f;
                            var say = DataScript.Instance.GetLaughing();
                            AudioController.PlaySound(say, AudioController.StreamGroup.FX, 1, false, 1);
                            m_BicycleScript.Say(say);
                            // Zeroing velocity first makes the second jump's lift the same whether
                            // the bike is rising or falling.
                            player.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
                            player.GetComponent<Rigidbody2D>()
                                .AddForce(new Vector2(0f, doubleJumpHeight), ForceMode2D.Force);
                            player.transform.DORotate(new Vector3(0.0f, 0.0f, rotate), 0.8f, RotateMode.FastBeyond360)
                                .SetDelay(0.2f);
                            // With both flags cleared, no tap works until CheckIfGrounded sees a
                            // landing and sets jump again.
                            jump = false;
                            doubleJump = false;
                        }
                    }
                }
            }
        }

        public void PlayStarAnimation()
        {
            AudioController.PlaySound("Monety v posydy", AudioController.StreamGroup.FX, 1, false, 1);
            m_StarFirework.Play();
        }

        /// <summary>
        /// Receives collision reports by tag. Any tag other than Star costs a life and may end the
        /// run as a loss. A Star advances the counter and may end the run as a win. Reports after
        /// gameOver are ignored.
        /// </summary>
        public void BarrierDetected(string _tag)
        {
            if (!gameOver)
            {
                if (!_tag.Equals("Star"))
                {
                    AudioController.PlaySound("Stolknovenie", AudioController.StreamGroup.FX, 1, false, 1);

                    if (TakeLife())
                    {
                        gameOver = true;
                        pause = true;
                        // Kinematic stops gravity and forces on the player; the scene switch
                        // follows after 2 s.
                        player.GetComponent<Rigidbody2D>().isKinematic = true;
                        PauseAnimations(true);
                        LoadMap(2f, false);
                    }
                }
                else
                {
                    starsCollected++;
                    AudioController.PlaySound("Podobral moneti", AudioController.StreamGroup.FX, 1, false, 1);

                    // The mask's y scale tracks progress, reaching 1.6 at the goal. E.g. 25 of 50
                    // stars gives 25 × 1.6 / 50 = 0.8.
                    if ((m_CountStarsForLevel - starsCollected) >= 0)
                    {
                        m_MaskForStar.localScale = new Vector2(m_MaskForStar.localScale.x,
                            starsCollected * 1.6f / m_CountStarsForLevel);
                    }
                    else
                    {
                        m_MaskForStar.localScale = new Vector2(m_MaskForStar.localScale.x, 0);
                    }

                    // Win: gameOver stops movement in Update, and the branch below decides whether
                    // a puzzle piece is shown before leaving.
                    if (starsCollected >= m_CountStarsForLevel)
                    {
                        gameOver = true;
                        // Moves the confetti from z -300, where Init put it, to z 0.
                        m_Konfeti.transform.localPosition = new Vector3(0, 9.2f, 0);

                        if (DataScript.Instance.m_BicycleID >= 0)
                        {
                            // Position of this level within a run of seven levels (0 to 6). The
                            // first part slots get the pieces already earned. E.g. m_CurrentLevel
                            // 10 gives part 2, so slots 0 and 1 are filled.
                            int part = (DataScript.Instance.m_CurrentLevel - 1) % 7;
                            m_Pazl.SetActive(true);
                            for (int i = 0; i < part; i++)
                            {
                                // With m_BicycleID 10 and part 2, slots 0 and 1 get entries 14 and
                                // 15, and the new piece below is entry 16.
                                m_BicyclesParts[i].sprite = DataScript.Instance.m_ListOfBicyclePazls[
                                    DataScript.Instance.m_BicycleID - part + i + 6];
                            }

                            m_Pazl.GetComponent<SpriteRenderer>().sprite =
                                DataScript.Instance.m_ListOfBicyclePazls[DataScript.Instance.m_BicycleID + 6];

                            // One full image per seven levels, e.g. m_CurrentLevel 10 gives index
                            // 2.
                            FullWhiteBlackBicycleSR.sprite =
                                DataScript.Instance.BicycleFullPazl[(DataScript.Instance.m_CurrentLevel - 1) / 7 + 1];

                            AudioController.PlaySound("Finish", AudioController.StreamGroup.FX, 1, false, 1);
                            // Grows the new piece over 2 s, then shrinks it and flies it to its
                            // slot over 1 s, then waits 1.9 s before loading the map: about 4.9 s
                            // in all.
                            m_Pazl.transform.DOScale(3, 2).OnComplete(() =>
                            {
                                AudioController.PlaySound("hp-24", AudioController.StreamGroup.FX, 1,
                                    false, 1);
                                m_Pazl.transform.DOScale(1.3f, 1);
                                FullWhiteBlackBicycleSR.gameObject.SetActive(true);
                                m_Pazl.transform.DOMove(m_BicyclesParts[part].transform.position, 1)
                                    .OnComplete(() =>
                                    {
                                        LoadMap(1.9f, true);
                                    });
                            });
                        }
                        else
                        {
                            LoadMap(2f, true);
                        }

                        // Runs at once, before the puzzle tweens end, so the delayed LoadMap in
                        // that branch reads level data after this call.
                        DataScript.Instance.NextLevel();
                    }
                }
            }
        }

        /// <summary>
        /// Logs the result, then switches to the map after delay seconds. The true argument to
        /// DelayedCall ignores Time.timeScale, so the switch happens even if the game's time scale
        /// is changed or zero.
        /// </summary>
        private void LoadMap(float delay, bool victory)
        {
            AnalyticsManager.LogEvent(AnalyticsEvents.LevelComplete, "Type:Arcade;Level:" + DataScript.Instance.m_NowLevel + ";Victory:" + victory + ";Stars:" + starsCollected );
            DOVirtual.DelayedCall(delay, () => { SceneLoader.Instance.SwitchToScene(Scenes.Map); },true);
        }

        /// <summary>
        /// Pauses or resumes queued barriers and every pooled star; parked barriers are not in the
        /// queue and are skipped.
        /// </summary>
        private void PauseAnimations(bool pause_param)
        {
            foreach (Transform t in ActiveBarriers)
            {
                t.GetComponent<BarrierControllerSpine>().PauseAnimation(pause_param);
            }
            foreach (Transform t in stars)
            {
                t.GetComponent<BarrierController>().PauseAnimation(pause_param);
            }
        }

        /// <summary>
        /// Returns true when no lives remain, including when called with none left. Each call with
        /// lives left fades the player, removes one life and plays a sound chosen by the remaining
        /// count. Icons go from last to first: the first hit shrinks Lifes[2].
        /// </summary>
        private bool TakeLife()
        {
            if (lifes_count > 0)
            {
                m_BicycleScript.Fade();
                lifes_count--;
                if (lifes_count == 2)
                {
                    AudioController.PlaySound("hp-25", AudioController.StreamGroup.FX, 1, false, 1);
                }
                else if (lifes_count == 1)
                {
                    AudioController.PlaySound("hp-26", AudioController.StreamGroup.FX, 1, false, 1);
                }
                else
                {
                    AudioController.PlaySound("hp-27", AudioController.StreamGroup.FX, 1, false, 1);
                }

                // The icon is taken now, so a further hit within 0.7 s still shrinks this one.
                var life = Lifes[lifes_count];
                life.DOShakeScale(0.7f, 1).OnComplete(() => { life.DOScale(Vector3.zero, 0.5f); });

                if (lifes_count == 0)
                    return true;
                else
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Ground check first, so the jump flags are current before this frame's tap is handled.
        /// Smoothed delta time drives every movement and the distance counter.
        /// </summary>
        void Update()
        {
            CheckIfGrounded();
            AccDeltaTime = Time.smoothDeltaTime;
            if (self.activeInHierarchy)
            {
                float tmpVelocity = 0;
                // Movement and barrier spawning run only while playing. Otherwise tmpVelocity
                // stays 0.
                if (pause == false && gameOver == false && move == true)
                {
                    tmpVelocity = velocity;
                    GetBarrier();
                }
                // Runs even at speed 0, so wheels and pedals stop and every layer holds still
                // during pause or after the end.
                PeppaMove(tmpVelocity);
                if (carrier)
                {
                    carrier = false;
                }
            }

            // Speeds up once when distance passes a multiple of SpeedUpStep; the window is one
            // frame's travel, and the flag stops repeats while distance stays inside it.
            if ((distance + 1) % SpeedUpStep < velocity * 0.4f * AccDeltaTime)
            {
                if (!speedIncreased)
                {
                    IncreaseSpeed();
                    speedIncreased = true;
                }
            }
            else
            {
                speedIncreased = false;
            }

            // Taps closer than 0.25 s apart are dropped.
            if (Input.GetMouseButtonDown(0) &&
                (Time.time - lastClick > 0.25f))
            {
                lastClick = Time.time;
                Instance.PeppaJump(Camera.main.ScreenToWorldPoint(Input.mousePosition).x);
            }
        }

        /// <summary>
        /// Adds one step unless velocity is already at or above maxVelocity, and refreshes the
        /// label either way.
        /// </summary>
        public void IncreaseSpeed()
        {
            if (velocity < maxVelocity)
            {
                velocity += velocityShiift;
            }
            Speedometer.text = " speed: " + velocity * 2 + "km/h";
        }

        /// <summary>
        /// Advances one frame at the given speed. Each layer moves at velocity times its own
        /// factor: 0.7 for the first plan, 0.4 for the second plan, barriers and stars, and 0.15
        /// with extra factors for clouds.
        /// </summary>
        private void PeppaMove(float velocity)
        {
            // Wheel speed is 0.12 × velocity (1.2 at velocity 10); pedal speed is 0.08 × velocity,
            // zeroed in the air.
            m_BicycleScript.SetWheelSpeed(velocity * 1.2f / 10);
            m_BicycleScript.SetPedalSpeed(velocity * 0.8f * pedalsInAir / 10, false);

            MoveBackground(velocity, 0.7f, FirstPlan, FirstPlanSR, FirstPlanSprites, false);

            MoveBackground(velocity, 0.4f, SecondPlan, SecondPlanSR, SecondPlanSprites, true);

            MoveClouds(velocity, 0.15f, ThirdPlan);

            MoveBarriers(velocity, 0.4f);
            // Distance grows at the rate barriers move, e.g. 4 units per second at velocity 10.
            distance += (velocity) * 0.4f * AccDeltaTime;
            MoveStars(velocity, 0.4f);
            StarsSpawn();
        }

        /// <summary>
        /// Places the next free star once lastStar is within 0.25 of the right screen edge. When
        /// the free queue is empty, nothing spawns and the check repeats next frame.
        /// </summary>
        private void StarsSpawn()
        {
            if (minStarsInterval + lastStar.position.x <= screenRightBound + minStarsInterval / 2)
            {
                Transform newStar = InactiveStars.Count > 0 ? InactiveStars.Dequeue() : null;
                if (newStar != null)
                {
                    tmp = newStar.position;
                    // Horizontal gap grows with speed. At velocity 10 it is 0.5 plus 0.5 to 3.5,
                    // so 1 to 4 units; at velocity 20 it is 1 plus 0.5 to 4.
                    tmp.x = (minStarsInterval * (velocity / 10)) + lastStar.position.x +
                            UnityEngine.Random.Range(minStarsInterval, maxStarsInterval + velocity / 20);

                    // Above 2.3 the next stars head down, and below -0.7 they head up, keeping
                    // stars inside a vertical band.
                    if (lastStar.position.y > 2.3f)
                    {
                        starsShift = -1.1f;
                    }

                    if (lastStar.position.y < -0.7f)
                    {
                        starsShift = 1.1f;
                    }

                    tmp.y = UnityEngine.Random.Range(lastStar.position.y + 0.1f, lastStar.position.y + starsShift);
                    newStar.position = tmp;
                    lastStar = newStar;
                    lastStar.DOScale(Vector3.one, 0);
                    // Reused stars may have been collected and scaled down, so they are restored
                    // before reappearing.
                    lastStar.GetComponent<BarrierController>().Deactivate(false);
                    lastStar.GetComponent<BarrierController>().anim.enabled = true;
                }
            }
        }

        /// <summary>
        /// Moves stars still on the field. A star at or left of -12 goes back into the free queue,
        /// and the Contains check keeps a parked star from being queued twice on later frames.
        /// </summary>
        private void MoveStars(float Velocity, float paralax)
        {
            for (int i = 0; i < stars.Count; i++)
            {
                if (stars[i].position.x > -12)
                {
                    MoveTransform(stars[i].position, Velocity * paralax, ref tmp);
                    stars[i].position = tmp;
                }
                else if (!InactiveStars.Contains(stars[i]))
                {
                    InactiveStars.Enqueue(stars[i]);
                }
            }
        }

        /// <summary>
        /// Moves every barrier still on the field and retires barriers that reach x = -12.
        /// </summary>
        private void MoveBarriers(float Velocity, float paralax)
        {
            foreach (List<Transform> list in barriers)
            {
                foreach (Transform t in list)
                {
                    if (t.position.x > -12)
                    {
                        if (t.tag.Equals("Duck") || t.tag.Equals("Parrot") || t.tag.Equals("Dino")
                            || t.tag.Equals("Tree"))
                        {
                            // These tags move at 0.4 + 0.16 = 0.56 of velocity, faster than ground
                            // objects at 0.4.
                            MoveTransform(t.position, Velocity * (paralax + paralax / 2.5f), ref tmp);
                            t.position = tmp;
                        }
                        else
                        {
                            MoveTransform(t.position, Velocity * paralax, ref tmp);
                            t.position = tmp;
                        }
                    }
                    else if (ActiveBarriers.Peek() == t)
                    {
                        ActiveBarriers.Dequeue();
                        t.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the two cloud tiles at different rates, 0.06 and 0.075 of velocity, so they drift
        /// relative to each other. A tile past -GroundShift jumps to the other tile's x plus 38.2.
        /// </summary>
        private void MoveClouds(float Velocity, float paralax, Transform[] backs)
        {
            for (int i = 0; i < 2; i++)
            {
                tmp = backs[i].position;
                if (i == 0)
                {
                    MoveTransform(backs[i].position, Velocity * paralax * 0.4f, ref tmp);
                }
                else
                {
                    MoveTransform(backs[i].position, Velocity * paralax * 0.5f, ref tmp);
                }
                backs[i].position = tmp;
            }

            for (int i = 0; i < 2; i++)
            {
                if (backs[i].position.x < -GroundShift)
                {
                    tmp = backs[i].position;
                    tmp.x = backs[(i + 1) % 2].position.x + GroundShift * 2;
                    backs[i].position = tmp;
                }
            }
        }

        /// <summary>
        /// Because Lerp clamps t to 0..1, this moves source left by speed × AccDeltaTime, e.g. 4 ×
        /// 1/60 ≈ 0.067 units per frame at speed 4.
        /// </summary>
        private void MoveTransform(Vector3 source, float speed, ref Vector3 target)
        {
            target = Vector3.Lerp(source, source + Vector3.left * speed, AccDeltaTime);
        }

        /// <summary>
        /// Two tiles per layer. backs[0] moves, and backs[1] is then placed exactly GroundShift
        /// from it, on whichever side it was before. The trailing tile wraps ahead and gets a
        /// random sprite.
        /// </summary>
        private void MoveBackground(float Velocity, float paralax, Transform[] backs, SpriteRenderer[] backsSR, Sprite[] Sprites,
            bool isSecondPlan)
        {
            float shift = GroundShift;

            MoveTransform(backs[0].position, Velocity * paralax, ref tmp);
            backs[0].position = tmp;

            // After backs[0] has wrapped ahead, it lies right of backs[1], so backs[1] goes 19.1
            // to its left instead.
            if (tmp.x > backs[1].position.x)
            {
                shift *= -1.0f;
            }
            tmp.x += shift;
            backs[1].position = tmp;

            // Index of the trailing (left) tile.
            int i = shift < 0 ? 1 : 0;
            
            // E.g. backs[0] at -19.2 and backs[1] at -0.1: backs[0] moves to 19.0 and gets a new
            // sprite. The next frame then puts backs[1] at 19.0 - 19.1.
            if (backs[i].position.x < -GroundShift)
            {
                tmp = backs[i].position;
                tmp.x = backs[(i + 1) % 2].position.x + GroundShift;
                backs[i].position = tmp;

                int ind = UnityEngine.Random.Range(0, Sprites.Length);
                backsSR[i].sprite = Sprites[ind];

                if (isSecondPlan)
                {
                    // For the second plan, EffectsScript is told which tile and sprite index
                    // changed.
                    m_Effects.ChangeEffects(i, ind);
                }
            }
        }

        /// <summary>
        /// Casts 0.4 units down from each wheel against GroundLayer; one hit on any wheel means
        /// grounded. On the frame of landing it re-arms jumping and resumes the riding animation.
        /// </summary>
        public void CheckIfGrounded()
        {
            groundedNow = false;
            foreach (var w in m_BicycleScript.Wheels)
            {
                Debug.DrawRay(w.position, Vector2.down * groundCheckLength, Color.red);
                // A miss reports distance 0, so only a hit at positive distance counts.
                groundedNow = groundedNow ||
                       (Physics2D.Raycast(w.position, -Vector2.up, groundCheckLength, GroundLayer).distance > 0);
            }
            
            if (!onTheGround && groundedNow)
            {
                jump = true;
                doubleJump = false;
            }
            if (!onTheGround && groundedNow)
            {
                m_BicycleScript.RidingAfterJump();    
            }
            
            
            onTheGround = groundedNow;
            pedalsInAir = onTheGround ? 1 : 0;
        }

        /// <summary>
        /// Spawns when lastBarrier.x ≤ screenRightBound - 9. The new x lies 18 to 30 units past
        /// lastBarrier times velocity / minVelocity, e.g. 36 to 60 units at velocity 20.
        /// </summary>
        private void GetBarrier()
        {
            if ((minBarrierInterval + lastBarrier.position.x <= screenRightBound + minBarrierInterval / 2))
            {
                List<Vector2> availableIndexes;
                if (AreBarriersAvailable(out availableIndexes))
                {
                    newBarrierPointX = UnityEngine.Random.Range(minBarrierInterval * (velocity / minVelocity) + lastBarrier.position.x,
                        maxBarrierInterval * (velocity / minVelocity) + lastBarrier.position.x);
                    // A single free barrier is taken directly; otherwise one is chosen at random
                    // among all parked copies.
                    int index = availableIndexes.Count == 1
                        ? 0
                        : UnityEngine.Random.Range(0, availableIndexes.Count);
                    BarrierSpawn(barriers[(int) availableIndexes[index].x][(int) availableIndexes[index].y],
                        newBarrierPointX);
                }
                else
                {
                    // With no parked barrier, lastBarrier is unchanged, so the same check runs
                    // again next frame.
                    newBarrierPointX = newBarrierPointX + 5;
                }
            }
        }
        
        /// <summary>
        /// Collects (list, copy) index pairs, stored as Vector2, of every barrier parked at x ≤
        /// -12. Returns false when none is free.
        /// </summary>
        private bool AreBarriersAvailable(out List<Vector2> availableIndexes)
        {
            availableIndexes = new List<Vector2>();
            for (int i = 0; i < barriers.Count; i++)
            {
                for (int j = 0; j < barriers[i].Count; j++)
                {
                    if (barriers[i][j].position.x <= -12)
                    {
                        availableIndexes.Add(new Vector2(i, j));
                    }
                }
            }

            if (availableIndexes.Count > 0)
            {
                return true;
            }

            return false;
        }
    }
}
