/*
 * Sets up the scenery for the current world at Start. The world index comes from the current level
 * number; that world's fixed scene objects are switched on, and two copies of each of its effect
 * prefabs are instantiated. One set of copies goes under m_Sp1's parent and the other under
 * m_Sp2's parent, both original renderers are hidden, and one copy per set stays active.
 * ChangeEffects later swaps which copy is active in either set, so it depends on Start having
 * built the lists.
 */
using UnityEngine;
public class EffectsScript : MonoBehaviour
{
    public SpriteRenderer m_Sp1;

    public SpriteRenderer m_Sp2;
    /// <summary>
    /// Prefabs for each world, chosen by world index 0 to 4. Each list needs at least two entries,
    /// because Config activates index 1 in the second set.
    /// </summary>
    public GameObject[] MountainPrefab;

    public GameObject[] DesertPrefab;
    public GameObject[] MarsPrefab;
    public GameObject[] ForestPrefab;
    public GameObject[] WinterPrefab;

    //кулисы
    public GameObject[] m_MountainViewObjects;

    /// <summary>
    /// Scene objects that are switched on all at once, only for their own world. Nothing here
    /// switches them off.
    /// </summary>
    public GameObject[] m_DesertViewObjects;
    public GameObject[] m_MarsViewObjects;
    public GameObject[] m_ForestViewObjects;
    public GameObject[] m_WinterViewObjects;
    
    /// <summary>
    /// Copies of the current world's prefabs, one per prefab, kept for the m_Sp1 and m_Sp2
    /// positions. Both arrays always have the same length.
    /// </summary>
    GameObject[] ListGOForSp1;
    GameObject[] ListGOForSp2;

    /// <summary>
    /// Index of the copy currently active in each set.
    /// </summary>
    int lastIndexSP1;
    int lastIndexSP2;

    void Start()
    {
        // Each world covers m_LevelsOnWorld consecutive levels starting at level 1. With 10 levels
        // per world, level 10 gives 9 / 10 = 0 and level 11 gives 10 / 10 = 1. A world index
        // outside 0 to 4 matches no case, so the lists stay null.
        int worldNumber = (DataScript.Instance.m_NowLevel - 1) / DataScript.Instance.m_LevelsOnWorld;
        switch (worldNumber)
        {
            case 0:
                {
                    MountainStartEffects();
                    break;
                }
            case 1:
                {
                    DesertStartEffects();
                    break;
                }
            case 2:
                {
                    MarsStartEffects();
                    break;
                }
            case 3:
                {
                    ForestStartEffects();
                    break;
                }
            case 4:
                {
                    WinterStartEffects();
                    break;
                }
        }
    }
    public void ChangeEffects(int _type, int _index)
    {
        // Type 0 targets the first set and any other value targets the second. Choosing the
        // current index hides and then reshows the same copy, so it stays visible.
        if (_type == 0)
        {
            ListGOForSp1[lastIndexSP1].SetActive(false);           
            lastIndexSP1 = _index;            
            ListGOForSp1[lastIndexSP1].SetActive(true);

        }
        else
        {
            ListGOForSp2[lastIndexSP2].SetActive(false);
            lastIndexSP2 = _index;
            ListGOForSp2[lastIndexSP2].SetActive(true);
        }
    }
    
    void Config()
    {
        m_Sp1.gameObject.SetActive(false);
        m_Sp2.gameObject.SetActive(false);
        // One loop serves both lists because they share a length. Each copy is hidden and placed
        // at the origin of its original renderer's parent.
        for (int i = 0; i < ListGOForSp1.Length; i++)
        {
            ListGOForSp1[i].SetActive(false);
            ListGOForSp2[i].SetActive(false);
            ListGOForSp1[i].transform.SetParent(m_Sp1.transform.parent);
            ListGOForSp2[i].transform.SetParent(m_Sp2.transform.parent);
            ListGOForSp1[i].transform.localPosition = Vector3.zero;
            ListGOForSp2[i].transform.localPosition = Vector3.zero;
        }
        // The two sets start on different copies: 0 for the first set and 1 for the second.
        lastIndexSP1 = 0;
        lastIndexSP2 = 1;
        ListGOForSp1[lastIndexSP1].SetActive(true);
        ListGOForSp2[lastIndexSP2].SetActive(true);  
    }
    #region 
    void MountainStartEffects()
    {
        for(int i = 0; i < m_MountainViewObjects.Length; i++)
        {
            m_MountainViewObjects[i].SetActive(true);
        }
        ListGOForSp1 = new GameObject[MountainPrefab.Length];
        ListGOForSp2 = new GameObject[MountainPrefab.Length];
        for (int i = 0; i < ListGOForSp1.Length; i++)
        {
            // Two separate copies are made of each prefab, so each set can show its own variant
            // independently.
            ListGOForSp1[i] = Instantiate(MountainPrefab[i], Vector3.zero, Quaternion.identity);
            ListGOForSp2[i] = Instantiate(MountainPrefab[i], Vector3.zero, Quaternion.identity);
        }
        Config();
       
    }

    void DesertStartEffects()
    {
        for (int i = 0; i < m_DesertViewObjects.Length; i++)
        {
            m_DesertViewObjects[i].SetActive(true);
        }
        ListGOForSp1 = new GameObject[DesertPrefab.Length];
        ListGOForSp2 = new GameObject[DesertPrefab.Length];
        for (int i = 0; i < ListGOForSp1.Length; i++)
        {
            ListGOForSp1[i] = Instantiate(DesertPrefab[i], Vector3.zero, Quaternion.identity);
            ListGOForSp2[i] = Instantiate(DesertPrefab[i], Vector3.zero, Quaternion.identity);
        }
        Config();
        
    }

    void MarsStartEffects()
    {
        for (int i = 0; i < m_MarsViewObjects.Length; i++)
        {
            m_MarsViewObjects[i].SetActive(true);
        }
        ListGOForSp1 = new GameObject[MarsPrefab.Length];
        ListGOForSp2 = new GameObject[MarsPrefab.Length];
        for (int i = 0; i < ListGOForSp1.Length; i++)
        {
            ListGOForSp1[i] = Instantiate(MarsPrefab[i], Vector3.zero, Quaternion.identity);
            ListGOForSp2[i] = Instantiate(MarsPrefab[i], Vector3.zero, Quaternion.identity);
        }
        Config();
    }

    void ForestStartEffects()
    {
        for (int i = 0; i < m_ForestViewObjects.Length; i++)
        {
            m_ForestViewObjects[i].SetActive(true);
        }
        ListGOForSp1 = new GameObject[ForestPrefab.Length];
        ListGOForSp2 = new GameObject[ForestPrefab.Length];
        for (int i = 0; i < ListGOForSp1.Length; i++)
        {
            ListGOForSp1[i] = Instantiate(ForestPrefab[i], Vector3.zero, Quaternion.identity);
            ListGOForSp2[i] = Instantiate(ForestPrefab[i], Vector3.zero, Quaternion.identity);
        }
        Config();
    }

    void WinterStartEffects()
    {
        for (int i = 0; i < m_WinterViewObjects.Length; i++)
        {
            m_WinterViewObjects[i].SetActive(true);
        }
        ListGOForSp1 = new GameObject[WinterPrefab.Length];
        ListGOForSp2 = new GameObject[WinterPrefab.Length];
        for (int i = 0; i < ListGOForSp1.Length; i++)
        {
            ListGOForSp1[i] = Instantiate(WinterPrefab[i], Vector3.zero, Quaternion.identity);
            ListGOForSp2[i] = Instantiate(WinterPrefab[i], Vector3.zero, Quaternion.identity);
        }
        Config();
    }
#endregion
}
