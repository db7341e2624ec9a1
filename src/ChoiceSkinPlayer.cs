/*
 * Character picker that shows one rider in the centre and slides neighbours in from the sides.
 * Start applies the girl or boy skin set to every character according to
 * DataScript.Instance.m_Gender, then lays them out around the stored m_CharacterID. ToLeft and
 * ToRight animate the current character out and the next one in over 0.5 seconds, and each change
 * is written back through DataScript.Instance.SetCharacter. The isMoved flag blocks new input
 * until the incoming tween finishes.
 */
using UnityEngine;
using Spine.Unity;
using DG.Tweening;

public class ChoiceSkinPlayer : MonoBehaviour
{
    public SkeletonAnimation[] m_ListOfCharacters;
    public Transform m_LeftPosition;
    public Transform m_RightPosition;
    public Transform m_CenterPosition;

    private int index;
    private bool isMoved;

    private void Start()
    {
        index = DataScript.Instance.m_CharacterID;
        if (DataScript.Instance.m_Gender == 1)
        {
            for (int i = 0; i < m_ListOfCharacters.Length; i++)
            {
                // Skin i goes to character i, so each skin array needs at least as many entries as
                // m_ListOfCharacters.
                m_ListOfCharacters[i].Skeleton.SetSkin(DataScript.Instance.RiderGirlSkins[i]);
            }
        }
        else
        {
            for (int i = 0; i < m_ListOfCharacters.Length; i++)
            {
                m_ListOfCharacters[i].Skeleton.SetSkin(DataScript.Instance.RiderBoySkins[i]);
            }
        }
        isMoved = false;
        m_ListOfCharacters[index].transform.localPosition = m_CenterPosition.localPosition;
        // Characters before the selected one wait at the left anchor and those after it at the
        // right anchor, ready to slide into the centre.
        for (int i = 0; i < index; i++)
        {
            m_ListOfCharacters[i].transform.localPosition = m_LeftPosition.localPosition;
        }
        for (int i = index + 1; i < m_ListOfCharacters.Length; i++)
        {
            m_ListOfCharacters[i].transform.localPosition = m_RightPosition.localPosition;
        }
    }

    public void ToLeft()
    {
        if (!isMoved)
        {
            isMoved = true;
            // Only x is tweened; the outgoing character keeps its y and z.
            m_ListOfCharacters[index].transform.DOLocalMoveX(m_LeftPosition.localPosition.x, 0.5f);
            // Index steps forward and wraps from 4 back to 0, e.g. 4 → 0 and 2 → 3.
            if (index == 4)
            {
                index = 0;
            }
            else
            {
                index++;
            }
            // The incoming character jumps to the right anchor first, so it always slides in from
            // that side whatever its last position was.
            m_ListOfCharacters[index].transform.localPosition = m_RightPosition.localPosition;
            m_ListOfCharacters[index].transform.DOLocalMoveX(m_CenterPosition.localPosition.x, 0.5f).OnComplete(() =>
             {
                 // Input unlocks when the incoming tween ends, not the outgoing one; both last 0.5
                 // seconds.
                 isMoved = false;
             });
            DataScript.Instance.SetCharacter(index);
        }
    }

    public void ToRight()
    {
        if (!isMoved)
        {
            isMoved = true;
            m_ListOfCharacters[index].transform.DOLocalMoveX(m_RightPosition.localPosition.x, 0.5f);
            // Mirror of ToLeft: index steps back and wraps from 0 to 4, and the newcomer enters
            // from the left.
            if (index == 0)
            {
                index = 4;
            }
            else
            {
                index--;
            }
            m_ListOfCharacters[index].transform.localPosition = m_LeftPosition.localPosition;
            m_ListOfCharacters[index].transform.DOLocalMoveX(m_CenterPosition.localPosition.x, 0.5f).OnComplete(() =>
            {
                isMoved = false;
            });
            DataScript.Instance.SetCharacter(index);
        }
    }
}
