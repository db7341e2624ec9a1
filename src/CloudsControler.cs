/*
 * Drifts a pool of cloud sprites leftward across the sky and dims and restores a scene light to
 * suggest passing cloud shadows. Awake builds the pool from random prefabs, and Init scatters the
 * clouds across the view and gives each a speed, colour and scale. Each frame, Update sends any
 * cloud that has passed the left edge of the camera back past the right edge with fresh random
 * values. The Shadow flag, shared by SetCloudsParams, CloudsShadow, HideCloud and Shadow1, decides
 * when a new dimming cycle may start.
 */
using UnityEngine;
using DG.Tweening;

public class CloudsControler : MonoBehaviour {

	public static CloudsControler Instance;
    public Transform ActionCamera;
    public Light GeneralLight;
    public Transform ParentObj;
    public GameObject[] CloudPrefabs;

    public int CloudsCount;

    /// <summary>
    /// These three arrays run in parallel: index i refers to the same cloud in each, and all are
    /// sized to CloudsCount in Awake.
    /// </summary>
    private Rigidbody2D[] Clouds_RigidB;
    private Transform[] Clouds_Transform;
    private SpriteRenderer[] Clouds_Renderer;

    /// <summary>
    /// Range for each cloud's random alpha, so clouds stay partly see-through.
    /// </summary>
    private float min_a = 0.7f, max_a = 0.9f;
	public float min_velocity = 0.1f, max_velocity = 1f;
    public float min_y = 2.5f, max_y = 7f;

    public float left_margin = 5f;
    public float right_margin = 5f;
    public float offset_range = 10f;
    /// <summary>
    /// World x behind which a cloud is recycled, recomputed every frame from the camera position.
    /// </summary>
    private float LeftBound;
    private float ScreenHalfWidth;

    private float SavedSunIntensity;
    /// <summary>
    /// Acts as a ready flag: when true, the next Update starts one dimming sequence and clears it,
    /// and the sequence's OnComplete sets it back.
    /// </summary>
    private bool Shadow;

    /// <summary>
    /// Min and max of each cloud's uniform scale factor, passed as x and y to Random.Range.
    /// </summary>
    private Vector2 CloudsScale;

    private Vector3 tmpV3;
    private Color CloudsColor;
    private Color tmpCol;

    private Sequence SunSeq;

    /// <summary>
    /// When defaultPos is true the clone appears at pos, which is the origin unless given; when
    /// false it uses the prefab's own position. Every clone is parented under ParentObj, and Init
    /// relies on that to hide the whole pool.
    /// </summary>
    private GameObject CreateGameObject(GameObject obj, bool defaultPos = true, Vector3 pos = new Vector3())
    {
        if (!defaultPos)
            pos = obj.transform.position;

        GameObject newObj = Instantiate(obj, pos, Quaternion.identity);
        newObj.transform.parent = ParentObj;

        return newObj;
    }

	void Awake () 
    {
        Instance = this;

        Clouds_Transform = new Transform[CloudsCount];
        Clouds_RigidB = new Rigidbody2D[CloudsCount];
        Clouds_Renderer = new SpriteRenderer[CloudsCount];
		for (int i = 0; i < CloudsCount; i++)
        {
            // Random.Range with int arguments excludes the upper bound, so every prefab index can
            // be chosen.
            Clouds_Transform[i] = CreateGameObject(CloudPrefabs[Random.Range(0, CloudPrefabs.Length)]).transform;
            Clouds_RigidB[i] = Clouds_Transform[i].GetComponent<Rigidbody2D>();
            Clouds_Renderer[i] = Clouds_Transform[i].GetComponent<SpriteRenderer>();
        }

        // Fades the light to 95–100% intensity over 4–6 seconds as the scene starts.
        GeneralLight.DOIntensity(Random.Range(0.95f, 1f), Random.Range(4f, 6f));
        // Takes the 1-based level number into a 0-based world index: with 7 levels per world,
        // level 8 gives world 1.
        int levelWorld = (DataScript.Instance.m_NowLevel - 1) / DataScript.Instance.m_LevelsOnWorld;
        if (levelWorld > 0)
        {
            Shadow = false;
        }
    }

	void Start () 
    {
		Init();
    }

    public void Init()
    {
        // With clouds turned off, the whole pool is hidden by deactivating the shared parent of
        // cloud 0, so this needs CloudsCount of at least 1.
        if (!DataScript.Instance.isCloud)
        {
            Shadow = false;
            Clouds_Transform[0].parent.gameObject.SetActive(false);
        }
        else
        {
            // Must be set before the positioning calls below and before Update, since both use it
            // to find the screen edges.
            ScreenHalfWidth = GetScreen.width / 2f;

            RepositionCloud(-1);
            SetCloudSpeed(-1);
            // Passing true sets Shadow, but the next line clears it again, so no dimming cycle
            // starts from Init.
            SetCloudsParams(Color.white, Vector2.one, true);
            Shadow = false;
        }
    }

    /// <summary>
    /// Does nothing unless the colour differs from the current one, so a call with the same colour
    /// and a new scale leaves the scale unchanged. A transitionTime above zero tweens the changes;
    /// zero applies them at once.
    /// </summary>
    public void SetCloudsParams(Color col, Vector2 scale, bool shadow, float transitionTime = 0)
    {
        if (CloudsColor != col)
        {
            CloudsColor = col;
            CloudsScale = scale;
            Shadow = shadow;

            tmpCol = CloudsColor;

            for (int i = 0; i < Clouds_Renderer.Length; i++)
            {
                ColorClouds(i, transitionTime);
                ScaleClouds(i, transitionTime);
            }
        }
    }

    void Update() 
    {
        // Example: camera x 20, half width 8, left_margin 5 gives LeftBound 7.
        LeftBound = ActionCamera.position.x - ScreenHalfWidth - left_margin;
        
        for (int i = 0; i < Clouds_RigidB.Length; i++)
		{
			if(Clouds_Transform[i].position.x < LeftBound)
            {
                RepositionCloud(i);
                SetCloudSpeed(i);

                ColorClouds(i);
                ScaleClouds(i);
            }
		}

        CloudsShadow();
	}

    /// <summary>
    /// Dims the light to 65–80% of its saved intensity, then brings it back to 90–100%, each step
    /// over 4–6 seconds, and pauses 0.5–1 second. With intensity 1 it drops to 0.65–0.8 and returns
    /// to 0.9–1. Each cycle saves the current intensity, so a return below 100% becomes the base of
    /// the next cycle.
    /// </summary>
    private void CloudsShadow()
    {
        if (Shadow)
        {
            Shadow = false;
            SavedSunIntensity = GeneralLight.intensity; 
            SunSeq = DOTween.Sequence();
            SunSeq
                .Append(GeneralLight.DOIntensity(Random.Range(SavedSunIntensity * 0.65f, SavedSunIntensity * 0.8f), Random.Range(4f, 6f)))
                .Append(GeneralLight.DOIntensity(Random.Range(SavedSunIntensity * 0.9f, SavedSunIntensity), Random.Range(4f, 6f)))
                .AppendInterval(Random.Range(0.5f, 1f))
                .OnComplete(delegate {Shadow = true;});
        }
    }

    private void ScaleClouds(int index, float transitionTime = 0)
    {
        if(transitionTime > 0)
            Clouds_Transform[index].DOScale(Vector3.one * Random.Range(CloudsScale.x, CloudsScale.y), transitionTime);
        else
            Clouds_Transform[index].localScale = Vector3.one * Random.Range(CloudsScale.x, CloudsScale.y);
    }

	/// <summary>
	/// Index -1 scatters every cloud, and any other index moves only that cloud. Example for -1
	/// with camera x 0 and half width 8: x lies between -3 and 23. For a single cloud, x is placed
	/// 13 to 23 units right of the camera, off screen to the right.
	/// </summary>
	private void RepositionCloud(int index)
    {
        if (index < 0)
        {
            float leftPos = ActionCamera.position.x - ScreenHalfWidth + left_margin;
            float rightPos = ActionCamera.position.x + ScreenHalfWidth + right_margin + offset_range;
            foreach (Transform tr in Clouds_Transform)
            {
                tmpV3 = tr.position;
                tmpV3.x = Random.Range(leftPos, rightPos);
                tmpV3.y = Random.Range(min_y, max_y);
                tr.position = tmpV3;
            }
        }
        else
        {
            tmpV3 = Clouds_Transform[index].position;
            tmpV3.x = ActionCamera.position.x + ScreenHalfWidth + right_margin + Random.Range(0, offset_range);
            tmpV3.y = Random.Range(min_y, max_y);
            Clouds_Transform[index].position = tmpV3;
        }
    }

	/// <summary>
	/// Index -1 sets every cloud and any other index one cloud. Speed is random between
	/// min_velocity and max_velocity, always pointing left; the Vector3 is converted to a 2D
	/// velocity.
	/// </summary>
	private void SetCloudSpeed(int index)
    {
        if (index < 0)
        {
            foreach (Rigidbody2D rb in Clouds_RigidB)
            {
                rb.velocity = Vector3.left * Random.Range(min_velocity, max_velocity);
            }
        }
        else
        {
            Clouds_RigidB[index].velocity = Vector3.left * Random.Range(min_velocity, max_velocity);
        }
	}

    /// <summary>
    /// Uses the shared colour but gives each cloud its own alpha between 0.7 and 0.9.
    /// </summary>
    public void ColorClouds(int index, float transitionTime = 0)
    {
        tmpCol = CloudsColor;
        tmpCol.a = Random.Range(min_a, max_a);

        if (transitionTime > 0)
            Clouds_Renderer[index].DOColor(tmpCol, transitionTime);
        else
            Clouds_Renderer[index].color = tmpCol;
    }

    /// <summary>
    /// Stops a new dimming cycle from starting. A sequence already running still sets Shadow back
    /// to true when it finishes.
    /// </summary>
    public void HideCloud()
    {
        Shadow = false;
    }

    void Shadow1()
    {
        Shadow = true;
    }
}
