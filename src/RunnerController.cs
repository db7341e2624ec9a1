/*
 * Runs one side-scrolling bicycle race level in Unity, from setup through the finish and the
 * return to the map scene. Init builds the level for the current world: ground tiles, a pool of
 * barriers placed on flat ground, looping background tiles, and the riders with their skins and
 * speeds. Riders then drive one at a time to staggered start bounds, and a countdown follows once
 * every bound is cleared. During the race, FixedUpdate moves the riders and accumulates time,
 * which LateUpdate spends on camera follow and background parallax. Two coroutines switch tiles
 * and barriers on or off by their distance from the camera until the finish.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Collections;
using FenveFen;
using UnityEngine.SceneManagement;
using System.Runtime.CompilerServices;
using System;

/// <summary>
/// Riders are addressed by their index in players. players_order gives the order in which they
/// drive to the start, and order_bounds gives each rider's pending start x.
/// </summary>
public class RunnerController : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so the most recently awoken controller is the one other scripts reach.
    /// </summary>
    public static RunnerController Instance;

    public GameObject self;
    public GameObject m_Konfeti;
    /// <summary>
    /// Время последнего тапа
    /// </summary>
    private float lastTap;

    /// <summary>
    /// Mask for the downward rays in ScanLand that look for flat ground for barriers.
    /// </summary>
    public LayerMask GroundLayer;
    /// <summary>
    /// Init sets the main camera's culling mask to this layer. The original mask is saved first in
    /// Default_Cam_Layer.
    /// </summary>
    public LayerMask UI_Layer;

    #region params
    /// <summary>
    /// Количество плиток земли на трассе
    /// </summary>
    [HideInInspector]
    public int track_length = 30;

    /// <summary>
    /// Negative, so each rider sent to the start later gets a bound further left: order_bound =
    /// order_first + order_shift * MovingPlayer, e.g. the third rider (MovingPlayer 2) stops at
    /// order_first - 3.
    /// </summary>
    private float order_shift = -1.5f;//смещение линии финиша для каждого велосипедиста

    /// <summary>
    /// Скорость движения игрока
    /// </summary>
    [HideInInspector]
    public float speed = 700f;
    #region camera params
    /// <summary>
    /// Spacing of both ground tiles and background tiles. A recycled background jumps forward by
    /// GroundShift times the number of backgrounds.
    /// </summary>
    private float GroundShift = 19.15f;
    //Смещение второго плана относительно первого
    private float secondPlanShift = 0f;
    //Параметр влияющий на отставание второго плана
    private float secondPlanParalax = 6f;

    /// <summary>
    /// Read by Init to pick a UI slide offset of 3.2 or 0, and returned by GetMode.
    /// </summary>
    private bool tapMode;//Тап-режим

    //Интервал через какое время меняется спрайт фона
    private float backChangeInteval = 30f;

    #endregion

    #region Barriers settings

    /// <summary>
    /// Коэфициент ровности поверхности
    /// </summary>
    private float flatLandscape = 0.5f;
    /// <summary>
    /// Ширина области сканирования поверности
    /// </summary>
    private float scanWidth = 3f;
    /// <summary>
    /// Высота области сканирования поверности
    /// </summary>
    private float scanHeight = 15f;
    /// <summary>
    /// Минимальное расстояние между преградами
    /// </summary>
    private float minBarrierDist = 10f;

    /// <summary>
    /// Upper bound of the random gap added before each barrier in GenerateBarriers. minBarrierDist
    /// is the lower bound.
    /// </summary>
    private float maxBarrierDis = 20f;

    #endregion

    /// <summary>
    /// Задержка до возможности выполниты следующий тап прыжка или кувырка гонщика
    /// </summary>
    private float tapDelay = 0.22f;

    #endregion

    #region     private 

    /// <summary>
    /// отступ относительно вершины
    /// </summary>
    private Vector2 camOffset = new Vector2(4f, 2f);

    /// <summary>
    /// True from StartTheRace until FinishTheRace. While it is set, the camera follows the player,
    /// all riders are processed, and FixedUpdate accumulates AccDeltaTime.
    /// </summary>
    private bool move = false;
    /// <summary>
    /// Once set, the ChekGround and ChekBarriers loops end and PlayerAtFinish ignores further
    /// calls.
    /// </summary>
    private bool finish = false;
    /// <summary>
    /// Guards the one-time setup block in Init: caching renderers, the frame-rate cap and building
    /// the barrier pool.
    /// </summary>
    private bool isInitiated = false;
    /// <summary>
    /// Update skips all per-frame processing while this is set.
    /// </summary>
    private bool pause = false;

    //Показывать или не показывать червяка
    private bool showWorm = true;
    //Показывать или не показывать декорации
    private bool showDecoration = true;
    //Разрешён ли тап
    private bool tapEnabled = true;

    //Позиция игроков в гонке
    public List<int> finish_order = new List<int>();
    /// <summary>
    /// Scratch list reused by FinishTheRace to rank riders that haven't finished.
    /// </summary>
    private List<int> tmpIntList = new List<int>();

    //Список игроков
    [HideInInspector]
    public PlayerParams[] players;

    /// <summary>
    /// Player indices in start-drive order. Init puts the own rider in the last slot, so it drives
    /// to the start after all the others.
    /// </summary>
    private int[] players_order;

    //Список земли
    private List<Transform> Grounds = new List<Transform>();

    //Список решток
    private List<Transform> WormPlaces = new List<Transform>();

    //Список декораций
    private List<Transform> DecorPlaces = new List<Transform>();

    //Список преград
    private List<Transform> BarriersPool = new List<Transform>();

    //Список твинов нуждающихся в удалении вычислительной машиной
    private List<Tween> TweensToKill = new List<Tween>();        //Список анимаций

    /// <summary>
    /// Holds the lerped camera position in MoveCamera.
    /// </summary>
    private Vector3 v = new Vector3();      //Вспомогательный вектор

    /// <summary>
    /// Camera x step since the previous MoveBackground call. SpawnBackground also reads it as the
    /// window for changing the background sprite.
    /// </summary>
    private float tmpf;     //Вспомогательная переменная
    /// <summary>
    /// Shared scratch vector written by many methods, so its contents don't survive from one method
    /// to the next.
    /// </summary>
    private Vector3 tmpv3;  //Вспомогательный вектор

    //Позиция которую следует занять преградам по горизонтали
    private float camPos;

    /// <summary>
    /// Время в игре
    /// </summary>
    public int hour = 12;
    /// <summary>
    /// Реальное игровое время в минутах
    /// </summary>
    public float minutes = 12f;

    /// <summary>
    /// Основная камера
    /// </summary>
    public Camera Main_cam;
    /// <summary>
    /// Основные настройки отображения основной камеры
    /// </summary>
    public CameraClearFlags MainCamClearFlag;
    /// <summary>
    /// Основные настройки отображения основной камеры
    /// </summary>
    private CameraClearFlags DefaultMainCamClearFlag;
    /// <summary>
    /// Слой по умолчанию
    /// </summary>
    private LayerMask Default_Cam_Layer;

    //Спрайты голов для спидометра
    public Sprite[] RiderHeads;

    /// <summary>
    /// Коллайдеры кнопок вызова меню, которые нужо отключить на время паузы
    /// </summary>
    public Collider2D[] ButtonsToDisable;
    /// <summary>
    /// Меню паузы
    /// </summary>
    public Transform PauseMenu;
    /// <summary>
    /// Метка старта
    /// </summary>
    public Transform StartF;
    /// <summary>
    /// Метка финиша
    /// </summary>
    public Transform FinishF;
    /// <summary>
    /// Группа заднего фона
    /// </summary>
    public Transform BackgroundGroup;
    /// <summary>
    /// Третий план, который двигается с переменной скоростью
    /// </summary>
    public Transform Worm;  //Ассоциация третьего плана
    /// <summary>
    /// Основная камера
    /// </summary>
    public Transform ActionCam;
    /// <summary>
    /// Фоны 1го плана
    /// </summary>
    public Transform[] Backgrounds;
    /// <summary>
    /// Renderers cached in the same order as Backgrounds, so an index means the same tile in both
    /// arrays.
    /// </summary>
    private SpriteRenderer[] BackgroundRenderers;

    //Спрайты для зацикливания
    public Sprite[] BackgroundSprites;
    public PhysicsMaterial2D GroundMaterial;

    /// <summary>
    /// Все декорированные обочины
    /// </summary>
    public DecorationController[] Decorations;

    /// <summary>
    /// Анимация заднего фона
    /// </summary>
    private Animator WormAnim;

    //Активные в данный момент позадний фон и спрайт заднего фона
    private int ActiveBackground;
    /// <summary>
    /// Index into BackgroundSprites given to the next recycled background tile.
    /// </summary>
    private int ActiveSprite;
    private int PreviousSprite;
    //Накопитель времени с последнего кадра
    private float AccDeltaTime;
    //Левая граница самого правого из внешних бэкграундов
    private float LeftBound;
    //Идёт заезд гонщиков к линии старта
    private bool startDrive;
    //Индекс своего гонщика
    public int playerID;
    /// <summary>
    /// -1 means no rider is inactive. Init resets it to -1 before the riders are set up.
    /// </summary>
    private int inactivePlayer = -1;
    /// <summary>
    /// Subtracted from players.Length when sizing players_order.
    /// </summary>
    private int inactiveCount;

    //Прогресс
    private float order_first;
    /// <summary>
    /// Start x of the rider most recently sent by DriveToStart.
    /// </summary>
    private float order_bound;
    /// <summary>
    /// Position in players_order of the rider currently driving to the start. It starts at -1, and
    /// reaching players_order.Length ends the start drive.
    /// </summary>
    private int MovingPlayer;
    public Transform Speedometer;
    public Transform SpeedometerBody;

    /// <summary>
    /// Last value pushed by SetBikeLights, kept so repeated identical values are not sent again.
    /// </summary>
    private float BikeLights;

    /// <summary>
    /// Кнопка прыжка
    /// </summary>
    public Transform JumpBtn;


    public GameObject[] FriendsPrefabs;

    /// <summary>
    /// Обычный наземный обьект для препятствия
    /// </summary>
    public GameObject[] GroundItems;


    /// <summary>
    /// Преграда, мешающая проехать
    /// </summary>
    public GameObject[] BarrierPrefabForLocation1;
    /// <summary>
    /// One barrier prefab set per location. InitBariersPrefab copies the one for m_LocationID into
    /// BarrierPrefab.
    /// </summary>
    public GameObject[] BarrierPrefabForLocation2;
    public GameObject[] BarrierPrefabForLocation3;
    public GameObject[] BarrierPrefabForLocation4;
    public GameObject[] BarrierPrefabForLocation5;
    private GameObject[] BarrierPrefab;
    //Звуки
    public AudioSource BackMusic, Sounds;
    private AudioClip intro;
    public AudioClip birds, crickets, rain, background;


    /// <summary>
    /// Puzzle piece shown and animated when the own rider wins.
    /// </summary>
    public GameObject m_Pazl;
    public Sprite[] m_Sprites;
    /// <summary>
    /// Four background sprites per world, selected by the world offset in Init.
    /// </summary>
    public Sprite[] m_AllBackgroundSprite;
    /// <summary>
    /// Nine ground prefabs per world, copied into GroundItems in Init.
    /// </summary>
    public GameObject[] m_AllGroundItems;
    public Alignment[] m_Aligments;
    private EffectsRunnerScript effects;

    /// <summary>
    /// Slots for earned puzzle pieces. The parent of the first slot holds the full bicycle image,
    /// FullWhiteBlackBicycleSR.
    /// </summary>
    public SpriteRenderer[] m_BicyclesParts;
    private SpriteRenderer FullWhiteBlackBicycleSR;

    #endregion

    /// <summary>
    /// Indexed by player index. A value is the x where that rider should stop. Null means the rider
    /// has reached its bound or has not been given one yet.
    /// </summary>
    private float?[] order_bounds;
    /// <summary>
    /// Number of null entries in order_bounds, counted each LateUpdate during the start drive.
    /// </summary>
    int count;
    /// <summary>
    /// Set once the countdown is scheduled, so it is scheduled only once.
    /// </summary>
    bool isSR = false;

    private static TweenCallback im;
    private static Vector3 DefaultInstantiatePos = new Vector3(-10f, -10f, 0f);
    public bool Move { get { return move; } }

    /// <summary>
    /// Sets Instance before Init, so code reached from Init can already use
    /// RunnerController.Instance.
    /// </summary>
    void Awake() {
        Instance = this;
        Init();
    }

    public void Init() {
        //Подсказывыаем как бежать этот гад
        TutorialScript.Instance.Init(null,0, "Tap");
        // The confetti sits at z -300 for now. FinishTheRace moves it to z 0.
        m_Konfeti.SetActive(true);
        m_Konfeti.transform.localPosition = new Vector3(0, 9.2f, -300);

        DataScript.Instance.PlayMusic();

        // The full bicycle renderer is taken from the parent of the first puzzle slot.
        FullWhiteBlackBicycleSR = m_BicyclesParts[0].transform.parent.GetComponent<SpriteRenderer>();
        effects = gameObject.GetComponent<EffectsRunnerScript>();
        // Must run before the barrier pool is built below, because the pool picks from
        // BarrierPrefab. Location IDs outside 0–4 leave BarrierPrefab unchanged.
        InitBariersPrefab();
        // Integer division: at level 7 the track gains 3 tiles, giving 33 with the default 30.
        track_length += DataScript.Instance.m_NowLevel/2;

        playerID = 0;

        float UI_offset = tapMode ? 3.2f : 0.0f;
        JumpBtn.DOLocalMoveY(UI_offset, 1).SetEase(Ease.OutExpo);
        SpeedometerBody.DOLocalMoveX(-UI_offset, 1).SetEase(Ease.OutExpo);
        Speedometer.DOLocalRotate(Vector3.forward * 135, 0);
        SpeedometerBody.gameObject.SetActive(false);

        m_Aligments[0].SetAlignment();
        m_Aligments[1].SetAlignment();
        // World index times four, e.g. m_NowLevel 11 with 5 levels per world gives (10/5)*4 = 8.
        // Every background tile starts with sprite 10, and BackgroundSprites is filled from index
        // 8 on.
        int offset = ((DataScript.Instance.m_NowLevel - 1) / DataScript.Instance.m_LevelsOnWorld) * 4;
        for (int i = 0; i< Backgrounds.Length; i++)
            Backgrounds[i].GetComponent<SpriteRenderer>().sprite = m_AllBackgroundSprite[offset+2];
        for (int i = 0; i< BackgroundSprites.Length; i++)
            BackgroundSprites[i] = m_AllBackgroundSprite[i + offset];

        // The same world index, but with nine ground prefabs per world.
        offset = ((DataScript.Instance.m_NowLevel - 1) / DataScript.Instance.m_LevelsOnWorld) * 9;
        for (int i = 0; i < GroundItems.Length; i++)
            GroundItems[i] = m_AllGroundItems[i + offset];

        if(!isInitiated) {
            AudioController.SetMusicVolume(0.4f);
            BackgroundRenderers = new SpriteRenderer[Backgrounds.Length];
            // Caps the frame rate at 30.
            Application.targetFrameRate = 30;
            isInitiated = true;
            pause = false;
            DefaultMainCamClearFlag = Main_cam.clearFlags;
            Default_Cam_Layer.value = Main_cam.cullingMask;

            for(int i = 0; i < Backgrounds.Length; i++) {
                BackgroundRenderers[i] = Backgrounds[i].GetComponent<SpriteRenderer>();
            }
            WormAnim = Worm.gameObject.GetComponent<Animator>();

            // Builds one inactive barrier per ground tile, each from a random prefab of the
            // current location.
            for(int i = 0; i < track_length; i++) {
                BarriersPool.Add(CreateGameObject(BarrierPrefab[UnityEngine.Random.Range(0, BarrierPrefab.Length)]).transform);
                BarriersPool[BarriersPool.Count - 1].gameObject.SetActive(false);
            }
        }

        inactivePlayer = -1;
        //Создание своего гонщика и игроков
        {
            //Формируем список индексов моделей игроков и переменнох наличия неактивных игроков/
            bool active, inactive;
            List<int> AllAvailableSkin = new List<int>();
            List<int> AllAvailableBicycles = new List<int>();
            int mySkin = DataScript.Instance.GetSkinID(DataScript.Instance.m_CharacterID);
            for (int i = 0; i < DataScript.Instance.RiderSkins.Length; i++)
            {
                // Opponent skins exclude the player's own skin and skin 1.
                if (i != mySkin &&  i!=1)
                {
                    AllAvailableSkin.Add(i);
                }
            }

            // Bicycles unlocked for opponents: m_CurrentLevel / 7 + 1, e.g. level 15 gives indices
            // 0, 1 and 2.
            offset = (DataScript.Instance.m_CurrentLevel / 7)+1;
            for (int i = 0; i < offset; i++)
            {
                AllAvailableBicycles.Add(i);
            }

            //Формируем сам список
            int skinIndex;
            int bicycleIndex = 0;
            float opponentSpeed = 5f; // начальная скорость оппонентов
            List<Sprite> tmpSprites = new List<Sprite>();
            // Sets up riders in index order. The own rider gets the chosen skin and bicycle and
            // value 8. Each opponent gets a random unused skin and a random bicycle, which may
            // repeat, and the values 5, 6, 7… in turn. Heads are collected in the same order for
            // the scrollbar.
            for (int i = 0; i < players.Length; i++)
            {
                active = i != playerID;
                inactive = i == inactivePlayer;
                if (active == false)
                {
                    Debug.Log(players[i].name);
                    players[i].Init(active, inactive, DataScript.Instance.RiderSkins[mySkin], DataScript.Instance.BicycleSkins[DataScript.Instance.m_BicycleSkinID], mySkin, 8);
                    tmpSprites.Add(RiderHeads[mySkin]);
                }
                else
                {
                    Debug.Log(players[i].name);
                    // Each opponent removes its skin from the list, so there must be at least as
                    // many spare skins as opponents.
                    skinIndex = UnityEngine.Random.Range(0, AllAvailableSkin.Count);
                    bicycleIndex = UnityEngine.Random.Range(0, AllAvailableBicycles.Count);
                    players[i].Init(active, inactive, DataScript.Instance.RiderSkins[AllAvailableSkin[skinIndex]], DataScript.Instance.BicycleSkins[AllAvailableBicycles[bicycleIndex]], AllAvailableSkin[skinIndex], opponentSpeed);
                    tmpSprites.Add(RiderHeads[AllAvailableSkin[skinIndex]]);
                    AllAvailableSkin.RemoveAt(skinIndex);
                    opponentSpeed++;
                }
            }

            //Инициализируем все начальные параметры и параллельные системы отображения
            ActiveBackground = 0;
            ActiveSprite = 0;
            Main_cam.cullingMask = UI_Layer.value;
            ActionCam.gameObject.SetActive(true);
            Main_cam.clearFlags = MainCamClearFlag;

            // Ground must exist before FinishF is placed and before GenerateBarriers runs, because
            // both read the tiles.
            GenerateGround();
            StartCoroutine(ChekGround());
            // Parks every pooled barrier at x -15. GenerateBarriers then moves only the ones it
            // can place.
            foreach(Transform t in BarriersPool)
                t.position = Vector3.left * 15f;
            StartCoroutine(ChekBarriers());

            BackgroundGroup.position = Vector3.down * 6.4f;
            // Lays the background tiles left to right from -GroundShift. With three tiles they sit
            // at -19.15, 0 and 19.15, which is the order SpawnBackground recycles them in.
            float pos = GroundShift * -1f;
            for (int i = 0; i < Backgrounds.Length; i++)
            {
                Backgrounds[i].localPosition = Vector3.right * pos;
                pos += GroundShift;
            }

            // order_shift * 4 is -6, so the first rider's bound is 6 units right of the screen's
            // left edge.
            order_first = GetScreen.left - order_shift* 4.0f;

            tmpv3.x = order_first + 1.2f;
            tmpv3.y = -2.5f;
            tmpv3.z = 0;
            StartF.position = tmpv3;

            // The finish goes at the second-to-last ground tile and keeps y -2.5 from the start
            // marker.
            tmpv3.x = Grounds[Grounds.Count - 2].position.x;
            FinishF.position = tmpv3;
            ScrollbarController.Instance.Init(StartF.localPosition.x, FinishF.localPosition.x, inactivePlayer, tmpSprites);

            GazelleAnimation.Instance.Init();
            FinishCaption.Instance.Init();
            PrisesController.Instance.Init();
            // Must follow the placement of FinishF, because barriers are kept at least 10 units
            // before it.
            GenerateBarriers();
        }

        //Сортируем список игроков в случайном порядке
        players_order = new int[players.Length - inactiveCount];
        int j=0;
        for(int i=0;i< players.Length; i++)
        {
            if (i != playerID && i != inactivePlayer)
            {
                players_order[j] = i;
                j++;
            }               
        }

        players_order[players_order.Length - inactiveCount - 1] = playerID;
        
        {//Запускаем гонку
            // MoveToStart increments this to 0 on its first step, which dispatches the first rider
            // in players_order.
            MovingPlayer = -1;
            StartCoroutine(MoveToStart());
        }

        startDrive = true;
        tapEnabled = true;
        intro = birds;
    }

    /// <summary>
    /// Проверка объекта пулла
    /// </summary>
    IEnumerator ChekBarriers() {
        // Barriers are marked static only after a 2-second wait. Afterwards, every 2 seconds,
        // barriers within 17 units of the camera's x are enabled and all others disabled.
        yield return new WaitForSeconds(2f);
        for(int i = 0; i < BarriersPool.Count; i++)
            BarriersPool[i].gameObject.isStatic = true;
        while(!finish) {
            for(int i = 0; i < BarriersPool.Count; i++) {
                if(Mathf.Abs(BarriersPool[i].transform.position.x - ActionCam.transform.position.x) > 17f)
                    BarriersPool[i].gameObject.SetActive(false);
                else
                    BarriersPool[i].gameObject.SetActive(true);
            }
            yield return new WaitForSeconds(2f);
        }
    }

    private void InitBariersPrefab() {
        switch (DataScript.Instance.m_LocationID) {
            case 0:
                BarrierPrefab = BarrierPrefabForLocation1;
                break;
            case 1:
                BarrierPrefab = BarrierPrefabForLocation2;
                break;
            case 2:
                BarrierPrefab = BarrierPrefabForLocation3;
                break;
            case 3:
                BarrierPrefab = BarrierPrefabForLocation4;
                break;
            case 4:
                BarrierPrefab = BarrierPrefabForLocation5;
                break;
        }
    }


    public Transform GetPlayerTransform() {
        return players[playerID].transform;
    }

    //Создание всех игроков
    IEnumerator MoveToStart() {
        // Allocated when the coroutine starts, which happens synchronously inside Init.
        // DriveToStart then runs once per second until every rider has been dispatched.
        order_bounds = new float?[players_order.Length];
        while (MovingPlayer < players_order.Length){ 
            DriveToStart();
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Advances to the next rider and gives it a bound. The final increment, to
    /// players_order.Length, assigns nothing and ends the MoveToStart loop.
    /// </summary>
    void DriveToStart()
    {
        if (MovingPlayer < players_order.Length)
        {
            MovingPlayer++;
            order_bound = order_first + order_shift * MovingPlayer;
            if(MovingPlayer < players_order.Length)
                order_bounds[players_order[MovingPlayer]] = order_bound;
        }        
    }
    

    /// <summary>
    /// AccDeltaTime comes from FixedUpdate. It is spent on camera and background motion here and
    /// then reset, so each frame moves by the fixed time that elapsed since the previous frame.
    /// </summary>
    public void LateUpdate()
    {
        if(move){
            MoveCamera(players[playerID].playerTransform.position);
            AccDeltaTime = 0;
        }

        if(startDrive && !isSR)
        {
            count = 0;
            for (int i = 0; i < players_order.Length; i++)
            {

                if (order_bounds[i].HasValue)
                {
                    // A rider stops being driven 9 units before its bound and is cleared once it
                    // passes the bound.
                    if (order_bounds[i].HasValue && players[i].playerTransform.position.x >= (order_bounds[i].Value - 9))
                    {
                        players[i].StopMove();
                    }

                    if (order_bounds[i].HasValue && players[i].playerTransform.position.x >= order_bounds[i].Value)
                    {
                        order_bounds[i] = null;
                    }
                }
                else
                {
                    count++;
                }

                // Because null counts both arrived and not-yet-dispatched riders, the countdown
                // starts once every entry is null. It then begins after a 0.5-second delay.
                if (count >= players_order.Length)
                {
                    Debug.Log("1111");
                    TweensToKill.Add(DOVirtual.DelayedCall(0.5f, () => { StartCountdown(); }));
                    isSR = true;
                    break;
                }
            }
        }       
    }

    /// <summary>
    /// Camera x speed as computed in MoveCamera.
    /// </summary>
    public float GetSpeed()
    {
        return m_TempSpeed;
    }
    /// <summary>
    /// Смещение камеры в указанное отностительное смещение
    /// </summary>
    /// <param name="offset"></param>
    void MoveCamera(Vector2 offset) {
        tmpv3 = ActionCam.position;
            // The camera only follows once the player is past x -4. It targets 4 units ahead, and
            // lowers y by 2 only when the player is above y 2. Otherwise it targets y 0.
            if (players[playerID].playerTransform.position.x > -camOffset.x)
            {
                tmpv3.x = offset.x + camOffset.x;
                if (players[playerID].playerTransform.position.y > camOffset.y)
                {
                    tmpv3.y = offset.y - camOffset.y;
                }
                else
                {
                    tmpv3.y = 0;
                }
                // Eases 3 × AccDeltaTime of the gap per frame. With one 0.02 fixed step that is 6%
                // of the gap, and with no fixed step since the last frame the camera stays put.
                v = Vector3.Lerp(ActionCam.position, tmpv3, AccDeltaTime * 3);
                m_TempSpeed = (v.x - ActionCam.position.x) / (AccDeltaTime);
                    
                ActionCam.position = v;
                MoveBackground();
            }
    }

    /// <summary>
    /// Двигает задний фон позади камеры (принимает в расчет относительное изменение положения камеры)
    /// </summary>
    void MoveBackground() {
        // Camera step since the last call. Only rightward steps move the group, and each moves it
        // left by step × 6 × AccDeltaTime, e.g. 0.5 × 6 × 0.02 = 0.06.
        tmpf = ActionCam.position.x - secondPlanShift;
        if(tmpf > 0) {
            tmpv3 = BackgroundGroup.position;
            tmpv3.x -= tmpf * secondPlanParalax * AccDeltaTime;
            BackgroundGroup.position = tmpv3;
        }
        secondPlanShift = ActionCam.position.x;
        SpawnBackground();
    }

    /// <summary>
    /// проверяет положение самой левой части заднего фона при движении
    /// и перемещает ее  в крайнюю правую часть если нужно
    /// </summary>
    void SpawnBackground() {
        //Левая граница самого правого из внешних бэкграундов
        LeftBound = ActionCam.position.x - GetScreen.width;
        // Once the active tile is a full screen width behind the camera, it jumps ahead of the
        // others. With three tiles that jump is 57.45. It takes the pending sprite, and the next
        // tile in round-robin order becomes active.
        if(Backgrounds[ActiveBackground].position.x < LeftBound) {
            tmpv3 = Backgrounds[ActiveBackground].position;
            tmpv3.x += GroundShift * Backgrounds.Length;
            Backgrounds[ActiveBackground].position = tmpv3;

            BackgroundRenderers[ActiveBackground].sprite = BackgroundSprites[ActiveSprite];
            effects.ChangeEffects(ActiveBackground, ActiveSprite);

            ActiveBackground = (ActiveBackground + 1) % Backgrounds.Length;
        }
        // A new sprite is picked once as the camera x passes a multiple of 30: the window is the
        // camera's step this frame (tmpf, from MoveBackground). The new sprite shows on the next
        // recycled background.
        if(ActionCam.position.x % backChangeInteval < tmpf)
            if(ActionCam.position.x > 0)
                SpriteChange();
    }

    /// <summary>
    /// Сменаспрайтов заднего фона
    /// (фактически устанавливает переменную активно спрайта)
    /// </summary>
    void SpriteChange() {
        // A random pick that may repeat the current sprite.
        ActiveSprite = UnityEngine.Random.Range(0, BackgroundSprites.Length);
    }

    public void StartTheRace() {
        float curSpeed = 0.8f;

        // Bicycle speeds rise by player index: 0.8, 0.9, 1.0 and so on.
        for (int i=0; i < players.Length; i++)
        {
            players[i].StartMove();
            players[i].SetBicycleSpeed(curSpeed);
            curSpeed += 0.1f;
        }
        move = true;
        startDrive = false;
        SpeedometerBody.gameObject.SetActive(true);
    }
    void StartCountdown() {
        GazelleAnimation.Instance.StartCountdown();
    }

    public bool IsRaceStarted() {
        return !startDrive;
    }

    public bool GetMode() {
        return tapMode;
    }
    public bool RaceStarted() {
        return move;
    }

    public float GetPlayersPosX() {
        return players[playerID].playerTransform.position.x;
    }
    
    float m_TempSpeed = 0.3f;
    /// <summary>
    /// Активный игрок достиг финиша
    /// </summary>
    public void PlayerAtFinish(int id) {
        //На всякий случай.
        if(!finish) {
            // Records at most four finishers. The own rider's arrival ends the race, and once four
            // are recorded any later arrival ends it too.
            if(finish_order.Count < 4) {        //Если еще не все гонщики достигли финиша
                finish_order.Add(id);
                if(id == playerID)
                    FinishTheRace();
            }
            else
                FinishTheRace();
        }
    }

    public void FinishTheRace() {
        move = false;
        finish = true;

        AudioController.PlaySound("Finish", AudioController.StreamGroup.FX, 1.0f, false, 1);
        m_Konfeti.transform.localPosition = new Vector3(0, 9.2f, 0);

        // Through PlayerAtFinish, a single entry here means the own rider finished first.
        if(finish_order.Count == 1) {
            if (DataScript.Instance.m_BicycleID >= 0)
            {
                m_Pazl.SetActive(true);
                // part is the number of pieces already earned in the current block of 7 levels.
                // At level 10 it is 2: slots 0 and 1 get earlier pieces and the new piece flies to
                // slot 2. m_BicyclesParts must hold more than part entries.
                int part = (DataScript.Instance.m_CurrentLevel - 1) % 7;
                for (int i = 0; i < part; i++)
                    m_BicyclesParts[i].sprite = DataScript.Instance.m_ListOfBicyclePazls[DataScript.Instance.m_BicycleID - part + i + 6];
                // The piece scales to 3 over 2 seconds. It then shrinks to 1.3 while flying to
                // slot part over 1 second, and the map loads 1.3 seconds later.
                m_Pazl.GetComponent<SpriteRenderer>().sprite = DataScript.Instance.m_ListOfBicyclePazls[DataScript.Instance.m_BicycleID + 6]; 
                        FullWhiteBlackBicycleSR.sprite = DataScript.Instance.BicycleFullPazl[(DataScript.Instance.m_CurrentLevel - 1)/ 7 + 1];
                m_Pazl.transform.DOScale(3, 2).OnComplete(() =>
                {
                    m_Pazl.transform.DOScale(1.3f, 1f);
                    FullWhiteBlackBicycleSR.gameObject.SetActive(true);
                    m_Pazl.transform.DOMove(m_BicyclesParts[part].transform.position, 1).OnComplete(() => { LoadMap(1.3f, true); });
                });
            }
            else
            {
                LoadMap(3.3f, true);
            }
            // Runs after the sprite lookups above, which read m_CurrentLevel and m_BicycleID.
            DataScript.Instance.NextLevel();
        }
        else
            LoadMap(3.3f, false);

        if(finish_order.Count < 4) {
            tmpIntList.Clear();
            for(int i = 0; i < players.Length; i++)
            {
                if(!finish_order.Contains(i) && i!=inactivePlayer)
                {
                    tmpIntList.Add(i);
                }
            }
            // Fills the ranking up to four by current x, furthest first. Finished [2] with others
            // at x 50, 80 and 65 becomes [2, 80's rider, 65's rider, 50's rider]. At least four
            // riders must be counted, or tmpIntList empties first.
            while(finish_order.Count < 4) {
                int max = 0;
                for(int i = 0; i < tmpIntList.Count; i++)
                    if(players[tmpIntList[i]].playerTransform.position.x > players[tmpIntList[max]].playerTransform.position.x)
                        max = i;
                finish_order.Add(tmpIntList[max]);
                tmpIntList.RemoveAt(max);
            }
        }
    }

    /// <summary>
    /// With defaultPos true the pos argument is used, which is the zero vector unless given. With
    /// false the prefab's own position is used. The copy is parented under self. A null prefab logs
    /// an error and returns null.
    /// </summary>
    private GameObject CreateGameObject(GameObject obj, bool defaultPos = true, Vector3 pos = new Vector3()) {
        GameObject tmpObj = null;
        if(obj != null){
            if(!defaultPos) {
                pos = obj.transform.position;
            }
            tmpObj = Instantiate(obj, pos, Quaternion.identity);
            tmpObj.transform.SetParent(self.transform);
        }
        else
            Debug.LogError("CreateGameObject is called with null obj argument");
        return tmpObj;
    }


    /// <summary>
    /// Logs the analytics event immediately, then switches to the map scene after the delay.
    /// </summary>
    void LoadMap(float delay, bool victory) {
        AnalyticsManager.LogEvent(AnalyticsEvents.LevelComplete, "Type:Runner;Level:" + DataScript.Instance.m_NowLevel + ";Victory:" + victory);
        DOVirtual.DelayedCall(delay, () => {
            SceneLoader.Instance.SwitchToScene(Scenes.Map);
        });
    }

    /// <summary>
    /// Генерирует наземные плитки
    /// </summary>
    void GenerateGround() {
        // Tiles are placed 19.15 apart from x 0 at y -6.4. With 30 tiles, tiles 0, 1, 28 and 29
        // are GroundItems[0], and the middle ones are random from index 1 up. Only the middle
        // tiles register their worm and decoration children.
        float addition = GroundShift;
        tmpv3.y = -6.4f;
        tmpv3.x = 0;
        tmpv3.z = 0;
        for(int i = 0; i < track_length; i++) {
            if(i < 2 || i > track_length - 3)
                Grounds.Add(CreateGameObject(GroundItems[0], true, tmpv3).transform);
            else {
                Grounds.Add(CreateGameObject(GroundItems[UnityEngine.Random.Range(1, GroundItems.Length)], true, tmpv3).transform);
                WormPlaces.Add(Grounds[i].FindChild("worm").transform);
                DecorPlaces.Add(Grounds[i].FindChild("decoration").transform);
            }
            tmpv3.x += addition;
        }
        Grounds.TrimExcess();
    }

    /// <summary>
    /// Проверка соответствия позиции тайта относительно камеры
    /// Отключение, если нужно
    /// </summary>
    IEnumerator ChekGround() {
        // Waits before the first check. Tiles more than 40 units from the camera's x are disabled,
        // and the rest are enabled.
        while(!finish) {
            yield return new WaitForSeconds(2f);
            for(int i = 0; i < Grounds.Count; i++) {
                if(Mathf.Abs(Grounds[i].transform.position.x - ActionCam.transform.position.x) > 40f)
                    Grounds[i].gameObject.SetActive(false);
                else
                    Grounds[i].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Генерация препятствий, строго по положению земли
    /// </summary>
    void GenerateBarriers() {
        // Starts 5 units past the screen's right edge. Each barrier adds a 10–20 gap to the
        // position ScanLand settled on, so gaps are measured from the previous barrier. The loop
        // stops at the first barrier that can't fit 10 units before the finish, and the remaining
        // barriers stay parked.
        tmpv3.y = 6;
        tmpv3.x = GetScreen.right + 5;
        tmpv3.z = 0;
        foreach(Transform t in BarriersPool) {
            tmpv3.x += UnityEngine.Random.Range(minBarrierDist, maxBarrierDis);
            if(ScanLand(ref tmpv3))
                if(tmpv3.x + 10 < FinishF.position.x) {
                    t.position = tmpv3;
                    t.gameObject.SetActive(true);
                } else
                    break;
            else
                break;
        }
    }

    /// <summary>
    /// Рекурсивное сканирование поввехности
    /// </summary>
    /// <param name="result">позиция для барьера</param>
    /// <returns>Найден ли подходящий участок</returns>
    bool ScanLand(ref Vector3 result) {
        Vector2 diff=new Vector2();
        RaycastHit2D[] hit = new RaycastHit2D[3];
        // Three rays 15 long: centre and 3 units to each side. The spot counts as flat when both
        // side distances are within 0.5 of the centre. A ray that hits nothing reports distance 0.
        hit[1] = Physics2D.Raycast(result, -Vector2.up, scanHeight, GroundLayer);
        hit[0] = Physics2D.Raycast(result + Vector3.left * scanWidth, -Vector2.up, scanHeight, GroundLayer);
        hit[2] = Physics2D.Raycast(result + Vector3.right * scanWidth, -Vector2.up, scanHeight, GroundLayer);
        diff.x = Mathf.Abs(hit[1].distance - hit[0].distance);
        diff.y = Mathf.Abs(hit[1].distance - hit[2].distance);
        if(Mathf.Abs(diff.x) < flatLandscape && Mathf.Abs(diff.y) < flatLandscape)
            return true;
        // Otherwise it steps 1 unit right and recurses while staying 20 units short of the finish,
        // so the depth grows with the distance scanned.
        result += Vector3.right * 1;
        if(result.x + 20 < FinishF.position.x)
            return ScanLand(ref result);
        return false;
    }

    private int GetMovingPlayer() {
        if (MovingPlayer< players_order.Length)
        {
            return players_order [MovingPlayer];
        }

        // Returns players.Length once past the end, which is not a valid rider index. Update
        // checks MovingPlayer before calling this.
        return players.Length;
    }

    private void SetBikeLights(float lights) {
        if(BikeLights != lights) {
            BikeLights = lights;
            foreach(PlayerParams p in players) {
                // Inactive riders keep their lights unchanged.
                if(!p.inactive)
                    p.SetBikeLights(BikeLights);
            }
        }
    }

    private void Update()
    {
        if (!pause)
        {
            if (startDrive)
            {
                // During the start drive only the rider currently being dispatched is processed.
                if (MovingPlayer < players_order.Length)
                {
                    players[GetMovingPlayer()].Process();
                }
            }
            else
            {
                // The needle goes from 135° at rest to -135° at maxSpeed. Half of maxSpeed points
                // it to 0°.
                Speedometer.DOLocalRotate(Vector3.forward * (135 - ((players[playerID].rigidbody_component.velocity.x) / players[playerID].maxSpeed) * 270), 0);
            }

            if (move)
            {
                for (int i = 0; i < players.Length; i++)
                {
                    players[i].Process();
                }
                // Allocated once, one slot per rider. Each slot holds that rider's x distance from
                // the start marker.
                if (buffer == null) buffer = new float[players.Length];
                for (int i = 0; i < buffer.Length; i++)
                {
                    buffer[i] = players[i].playerTransform.localPosition.x - StartF.localPosition.x;

                }
                ScrollbarController.Instance.MyUpdate(ref buffer);
            }
        }         
    }
        private float[] buffer;
    /// <summary>
    /// Collects the indices of decorations that are a full screen width behind the camera.
    /// </summary>
    private void GetDecoration(ref List<int> result) {
        result.Clear();
        for(int i = 0; i < Decorations.Length; i++) {
            LeftBound = ActionCam.position.x - GetScreen.width;
            if(Decorations[i].SeflTransform.position.x < LeftBound)
                result.Add(i);
        }
    }

    private void MovePlayers(int PlayerToMove = -1) {
        for(int i = 0; i < players.Length; i++)
        {
            // -1 drives every rider. During the start drive this is overridden, and only riders
            // with a pending bound get speed.
            float velocity = (PlayerToMove == i || PlayerToMove == -1) ? speed : 0;
            if(startDrive)
            {
                velocity = order_bounds[i].HasValue ? speed : 0;
            }

            players[i].Move(velocity);
        }
    }

    public void FixedUpdate()
    {
        // Accumulates fixed time for LateUpdate to spend on camera and background movement.
        if (self.activeInHierarchy && move)
        {
            MovePlayers(-1);
            AccDeltaTime += Time.fixedDeltaTime;
        }

        if (startDrive)
        {
            MovePlayers(-1);
        }
    }
}
