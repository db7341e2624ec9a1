/*
 * Chooses a set of scenery effects from the current level's world when the scene starts, then lets
 * other code swap which effect each of three slots shows. Start turns the level number into a
 * world index and calls one of five setup methods. Each setup method enables that world's view
 * objects and makes three copies of every prefab in the world's array, one copy per slot. It hides
 * those copies and the slot sprites, then shows copy 2 in each slot. ChangeEffects later hides a
 * slot's current copy and shows another, tracked through the lastIndex fields. For Mars and
 * Winter, a coroutine ties particle velocity to the runner's speed every 0.1 seconds.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class EffectsRunnerScript : MonoBehaviour {


    /// <summary>
    /// Slot markers: their parents receive the prefab copies, and the sprites themselves are hidden
    /// once setup runs.
    /// </summary>
    public SpriteRenderer m_SP1, m_SP2, m_SP3;
    /// <summary>
    /// Per-world effect prefabs; a world's array length sets how many copies each slot holds and
    /// must be at least three, because setup shows index 2.
    /// </summary>
    public GameObject[] MountainPrefab,  DesertPrefab, MarsPrefab, ForestPrefab, WinterPrefab;
    /// <summary>
    /// Per-world objects switched on for the matching world; for Mars each needs a ParticleSystem
    /// and for Winter an EllipsoidParticleEmitter, which the velocity coroutines read.
    /// </summary>
    public GameObject[] m_MountainViewObjects,  m_DesertViewObjects, m_MarsViewObjects, m_ForestViewObjects, m_WinterViewObjects;
    
    /// <summary>
    /// Copies of the current world's prefabs for slot one, in the same order as the prefab array;
    /// null until a setup method runs.
    /// </summary>
    private GameObject[] ListGOForSp1;
    private GameObject[] ListGOForSp2;
    private GameObject[] ListGOForSp3;

    /// <summary>
    /// Index of the copy currently shown in each slot, so ChangeEffects knows which copy to hide.
    /// </summary>
    private int lastIndexSP1;
    private int lastIndexSP2;
    private int lastIndexSP3;
    /// <summary>
    /// Velocity modules of the Mars view objects, filled by ChangeVelocityMars; writes through
    /// these modules reach the particle systems they came from.
    /// </summary>
    private ParticleSystem.VelocityOverLifetimeModule[] m_Velocity;
	


    void Start() {

        

        // Integer division groups levels into worlds of m_LevelsOnWorld each: with 10 levels per
        // world, levels 1 and 10 give 0 (Mountain), level 11 gives 1 (Desert) and level 23 gives 2
        // (Mars).
        int worldNumber = (DataScript.Instance.m_NowLevel - 1) / DataScript.Instance.m_LevelsOnWorld;


        switch (worldNumber) {

            case 0:
                MountainStartEffects();
                break;
            case 1:
                DesertStartEffects();
                break;
            case 2:
                MarsStartEffects();
                break;
            case 3:
                ForestStartEffects();
                break;
            case 4:
                WinterStartEffects();
                break;
            // Any other world number sets nothing up, so the slot arrays stay null and a later
            // ChangeEffects call would throw.
            default:
                break;
        }
    }

    /// <summary>
    /// Mountain setup; the Desert, Mars, Forest and Winter methods repeat the same steps with their
    /// own arrays, and only Mars and Winter add a velocity coroutine.
    /// </summary>
    private void MountainStartEffects() {
        for (int i = 0; i < m_MountainViewObjects.Length; i++) {
            m_MountainViewObjects[i].gameObject.SetActive(true);
        }

        ListGOForSp1 = new GameObject[MountainPrefab.Length];
        ListGOForSp2 = new GameObject[MountainPrefab.Length];
        ListGOForSp3 = new GameObject[MountainPrefab.Length];

        // Each pass makes three separate copies of the same prefab, so every slot can show that
        // effect independently of the others.
        for (int i = 0; i < ListGOForSp1.Length; i++) {
            ListGOForSp1[i] = Instantiate(MountainPrefab[i], Vector3.zero, Quaternion.identity);
            ListGOForSp2[i] = Instantiate(MountainPrefab[i], Vector3.zero, Quaternion.identity);
            ListGOForSp3[i] = Instantiate(MountainPrefab[i], Vector3.zero, Quaternion.identity);

            // Copies start hidden so that only the one picked by lastIndex is visible after setup.
            ListGOForSp1[i].SetActive(false); ListGOForSp2[i].SetActive(false); ListGOForSp3[i].SetActive(false);

            m_SP1.gameObject.SetActive(false); m_SP2.gameObject.SetActive(false); m_SP3.gameObject.SetActive(false);

            // Parenting to the sprite's parent and zeroing the local position puts each copy at
            // that parent's origin, beside the hidden sprite in the hierarchy.
            ListGOForSp1[i].transform.SetParent(m_SP1.transform.parent);
            ListGOForSp2[i].transform.SetParent(m_SP2.transform.parent);
            ListGOForSp3[i].transform.SetParent(m_SP3.transform.parent);
            ListGOForSp1[i].transform.localPosition = Vector3.zero;
            ListGOForSp2[i].transform.localPosition = Vector3.zero;
            ListGOForSp3[i].transform.localPosition = Vector3.zero;
        }

        // Index 2 is the starting effect in every slot; it must exist in the prefab array, or this
        // line throws.
        lastIndexSP1 = 2;
        lastIndexSP2 = 2;
        lastIndexSP3 = 2;
        ListGOForSp1[lastIndexSP1].SetActive(true);
        ListGOForSp2[lastIndexSP2].SetActive(true);
        ListGOForSp3[lastIndexSP3].SetActive(true);
    }

    private void DesertStartEffects() {
        for (int i = 0; i < m_DesertViewObjects.Length; i++) {
            m_DesertViewObjects[i].gameObject.SetActive(true);
        }

        ListGOForSp1 = new GameObject[DesertPrefab.Length];
        ListGOForSp2 = new GameObject[DesertPrefab.Length];
        ListGOForSp3 = new GameObject[DesertPrefab.Length];

        for (int i = 0; i < ListGOForSp1.Length; i++) {
            ListGOForSp1[i] = Instantiate(DesertPrefab[i], Vector3.zero, Quaternion.identity);
            ListGOForSp2[i] = Instantiate(DesertPrefab[i], Vector3.zero, Quaternion.identity);
            ListGOForSp3[i] = Instantiate(DesertPrefab[i], Vector3.zero, Quaternion.identity);

            ListGOForSp1[i].SetActive(false); ListGOForSp2[i].SetActive(false); ListGOForSp3[i].SetActive(false);
            m_SP1.gameObject.SetActive(false); m_SP2.gameObject.SetActive(false); m_SP3.gameObject.SetActive(false);

            ListGOForSp1[i].transform.SetParent(m_SP1.transform.parent);
            ListGOForSp2[i].transform.SetParent(m_SP2.transform.parent);
            ListGOForSp3[i].transform.SetParent(m_SP3.transform.parent);
            ListGOForSp1[i].transform.localPosition = Vector3.zero;
            ListGOForSp2[i].transform.localPosition = Vector3.zero;
            ListGOForSp3[i].transform.localPosition = Vector3.zero;
        }

        lastIndexSP1 = 2;
        lastIndexSP2 = 2;
        lastIndexSP3 = 2;
        ListGOForSp1[lastIndexSP1].SetActive(true);
        ListGOForSp2[lastIndexSP2].SetActive(true);
        ListGOForSp3[lastIndexSP3].SetActive(true);
    }

    private void MarsStartEffects() {
        for (int i = 0; i < m_MarsViewObjects.Length; i++) {
            m_MarsViewObjects[i].gameObject.SetActive(true);
        }

        ListGOForSp1 = new GameObject[MarsPrefab.Length];
        ListGOForSp2 = new GameObject[MarsPrefab.Length];
        ListGOForSp3 = new GameObject[MarsPrefab.Length];

        for (int i = 0; i < ListGOForSp1.Length; i++) {
            ListGOForSp1[i] = Instantiate(MarsPrefab[i], Vector3.zero, Quaternion.identity);
            ListGOForSp2[i] = Instantiate(MarsPrefab[i], Vector3.zero, Quaternion.identity);
            ListGOForSp3[i] = Instantiate(MarsPrefab[i], Vector3.zero, Quaternion.identity);

            ListGOForSp1[i].SetActive(false); ListGOForSp2[i].SetActive(false); ListGOForSp3[i].SetActive(false);
            m_SP1.gameObject.SetActive(false); m_SP2.gameObject.SetActive(false); m_SP3.gameObject.SetActive(false);

            ListGOForSp1[i].transform.SetParent(m_SP1.transform.parent);
            ListGOForSp2[i].transform.SetParent(m_SP2.transform.parent);
            ListGOForSp3[i].transform.SetParent(m_SP3.transform.parent);
            ListGOForSp1[i].transform.localPosition = Vector3.zero;
            ListGOForSp2[i].transform.localPosition = Vector3.zero;
            ListGOForSp3[i].transform.localPosition = Vector3.zero;
        }

        lastIndexSP1 = 2;
        lastIndexSP2 = 2;
        lastIndexSP3 = 2;
        ListGOForSp1[lastIndexSP1].SetActive(true);
        ListGOForSp2[lastIndexSP2].SetActive(true);
        ListGOForSp3[lastIndexSP3].SetActive(true);

        // Mars keeps its particles' horizontal velocity in step with the runner's speed.
        StartCoroutine(ChangeVelocityMars());
    }

    private void ForestStartEffects() {
        for (int i = 0; i < m_ForestViewObjects.Length; i++) {
            m_ForestViewObjects[i].gameObject.SetActive(true);
        }

        ListGOForSp1 = new GameObject[ForestPrefab.Length];
        ListGOForSp2 = new GameObject[ForestPrefab.Length];
        ListGOForSp3 = new GameObject[ForestPrefab.Length];

        for (int i = 0; i < ListGOForSp1.Length; i++) {
            ListGOForSp1[i] = Instantiate(ForestPrefab[i], Vector3.zero, Quaternion.identity);
            ListGOForSp2[i] = Instantiate(ForestPrefab[i], Vector3.zero, Quaternion.identity);
            ListGOForSp3[i] = Instantiate(ForestPrefab[i], Vector3.zero, Quaternion.identity);

            ListGOForSp1[i].SetActive(false); ListGOForSp2[i].SetActive(false); ListGOForSp3[i].SetActive(false);
            m_SP1.gameObject.SetActive(false); m_SP2.gameObject.SetActive(false); m_SP3.gameObject.SetActive(false);

            ListGOForSp1[i].transform.SetParent(m_SP1.transform.parent);
            ListGOForSp2[i].transform.SetParent(m_SP2.transform.parent);
            ListGOForSp3[i].transform.SetParent(m_SP3.transform.parent);
            ListGOForSp1[i].transform.localPosition = Vector3.zero;
            ListGOForSp2[i].transform.localPosition = Vector3.zero;
            ListGOForSp3[i].transform.localPosition = Vector3.zero;
        }

        lastIndexSP1 = 2;
        lastIndexSP2 = 2;
        lastIndexSP3 = 2;
        ListGOForSp1[lastIndexSP1].SetActive(true);
        ListGOForSp2[lastIndexSP2].SetActive(true);
        ListGOForSp3[lastIndexSP3].SetActive(true);

    }

    private void WinterStartEffects() {
        for (int i = 0; i < m_WinterViewObjects.Length; i++) {
            m_WinterViewObjects[i].gameObject.SetActive(true);
        }

        ListGOForSp1 = new GameObject[WinterPrefab.Length];
        ListGOForSp2 = new GameObject[WinterPrefab.Length];
        ListGOForSp3 = new GameObject[WinterPrefab.Length];

        for (int i = 0; i < ListGOForSp1.Length; i++) {
            ListGOForSp1[i] = Instantiate(WinterPrefab[i], Vector3.zero, Quaternion.identity);
            ListGOForSp2[i] = Instantiate(WinterPrefab[i], Vector3.zero, Quaternion.identity);
            ListGOForSp3[i] = Instantiate(WinterPrefab[i], Vector3.zero, Quaternion.identity);

            ListGOForSp1[i].SetActive(false); ListGOForSp2[i].SetActive(false); ListGOForSp3[i].SetActive(false);
            m_SP1.gameObject.SetActive(false); m_SP2.gameObject.SetActive(false); m_SP3.gameObject.SetActive(false);

            ListGOForSp1[i].transform.SetParent(m_SP1.transform.parent);
            ListGOForSp2[i].transform.SetParent(m_SP2.transform.parent);
            ListGOForSp3[i].transform.SetParent(m_SP3.transform.parent);
            ListGOForSp1[i].transform.localPosition = Vector3.zero;
            ListGOForSp2[i].transform.localPosition = Vector3.zero;
            ListGOForSp3[i].transform.localPosition = Vector3.zero; 
        }

        lastIndexSP1 = 2;
        lastIndexSP2 = 2;
        lastIndexSP3 = 2;
        ListGOForSp1[lastIndexSP1].SetActive(true);
        ListGOForSp2[lastIndexSP2].SetActive(true);
        ListGOForSp3[lastIndexSP3].SetActive(true);

        // Winter does the same through its emitters' local velocity.
        StartCoroutine(ChangeVelocityWinter());
    }

    /// <summary>
    /// Polls the runner's speed every 0.1 seconds and writes it as x velocity to every Mars
    /// particle system, looping for as long as the coroutine runs.
    /// </summary>
    private IEnumerator ChangeVelocityMars() {

        m_Velocity = new ParticleSystem.VelocityOverLifetimeModule[m_MarsViewObjects.Length];

        for (int i = 0; i < m_MarsViewObjects.Length; i++) {
            // Modules are fetched once, in the same order as the view objects, and reused on every
            // tick.
            m_Velocity[i] = m_MarsViewObjects[i].GetComponent<ParticleSystem>().velocityOverLifetime;
        }

        // One curve is reused each tick; its min and max are set equal so it yields a single
        // speed.
        ParticleSystem.MinMaxCurve value = new ParticleSystem.MinMaxCurve(0);


        while (true) {
            // The wait comes first, so the first write lands 0.1 seconds after setup.
            yield return new WaitForSeconds(0.1f);

            // Speed / 4 * -2 is minus half the speed, along negative x: a speed of 6 gives -3.
            value.constantMin = RunnerController.Instance.GetSpeed() / 4f * -2f;
            value.constantMax = value.constantMin;

            // A NaN result is skipped, leaving the previous tick's velocity in place.
            if (!float.IsNaN(value.constantMin)) {
                for (int i = 0; i < m_Velocity.Length; i++) {
                    m_Velocity[i].x = value;
                }
            }
        }
    }

    /// <summary>
    /// Winter counterpart: every 0.1 seconds it sets each emitter's local velocity to minus half
    /// the runner's speed on x, with y and z at zero.
    /// </summary>
    private IEnumerator ChangeVelocityWinter() {

        // Emitters are looked up once, in the same order as the view objects.
        EllipsoidParticleEmitter[] emitters = new EllipsoidParticleEmitter[m_WinterViewObjects.Length];

        for (int i = 0; i < m_WinterViewObjects.Length; i++) {
            emitters[i] = m_WinterViewObjects[i].GetComponent<EllipsoidParticleEmitter>();
        }

        while (true) {
            yield return new WaitForSeconds(0.1f);

                for (int i = 0; i < emitters.Length; i++) {
                emitters[i].localVelocity = new Vector3(RunnerController.Instance.GetSpeed() / 4f * -2f, 0 , 0);
                }

        }
    }


    /// <summary>
    /// Sets the material's _Hue to 0, tweens it linearly to _value over _timer seconds, then starts
    /// itself again with a target of 1, so after the first pass the hue climbs from 0 to 1 every
    /// _timer seconds.
    /// </summary>
    private IEnumerator ChangeColor(SpriteRenderer _spriterenderer,float _value, float _timer) {
        _spriterenderer.material.SetFloat("_Hue", 0.0f);
        _spriterenderer.material.DOFloat(_value, "_Hue", _timer).SetEase(Ease.Linear);
        yield return new WaitForSeconds(_timer);
        // Each cycle starts a new coroutine rather than looping; the tween and the wait last
        // equally long, so one cycle ends as the next begins.
        StartCoroutine(ChangeColor(_spriterenderer, 1.0f, _timer));
    }


    /// <summary>
    /// Swaps the effect shown in a slot: _type 0 is slot one, 1 is slot two and any other value is
    /// slot three. _index must be within the current world's prefab array; for example,
    /// ChangeEffects(1, 0) right after setup hides slot two's copy 2 and shows its copy 0.
    /// </summary>
    public void ChangeEffects(int _type, int _index) {
        if (_type == 0) {
            // Hide before updating the index; otherwise the old copy would stay visible.
            ListGOForSp1[lastIndexSP1].SetActive(false);
            lastIndexSP1 = _index;
            ListGOForSp1[lastIndexSP1].SetActive(true);
        } else if(_type == 1){
            ListGOForSp2[lastIndexSP2].SetActive(false);
            lastIndexSP2 = _index;
            ListGOForSp2[lastIndexSP2].SetActive(true);
        }
		else{
			ListGOForSp3[lastIndexSP3].SetActive(false);
			lastIndexSP3 = _index;
			ListGOForSp3[lastIndexSP3].SetActive(true);
		}
    }
		

}
