/*
 * Makes an object bob up and down between m_MinY and m_MaxY at a constant speed picked once at
 * random, starting in a random direction.
 */
using UnityEngine;
using DG.Tweening;

public class MapFlightStoneScript : MonoBehaviour
{
    public float m_MinY;
    public float m_MaxY;
    public float m_MinSpeed = 0.3f;
    public float m_MaxSpeed = 0.7f;
    private float m_Speed;
    private float duration;

    private void Start()
    {
        m_Speed = Random.Range(m_MinSpeed,m_MaxSpeed);
        Action(Random.value > 0.5f);
    }

    private void Action(bool direction)
    {
        if (direction)
        {
            // Duration is distance divided by speed, e.g. y = 2, m_MinY = 0 and speed 0.5 give 4
            // seconds, so the speed stays constant wherever the object starts.
            duration = Mathf.Abs(transform.localPosition.y - m_MinY) / m_Speed;
            // Each tween's completion starts the opposite move, so the bobbing runs with no Update
            // loop.
            transform.DOLocalMoveY(m_MinY, duration).SetEase(Ease.Linear).OnComplete(() => { Action(!direction); });
        }
        else
        {
            duration = Mathf.Abs(transform.localPosition.y - m_MaxY) / m_Speed;
            transform.DOLocalMoveY(m_MaxY, duration).SetEase(Ease.Linear).OnComplete(() => { Action(!direction); });
        }
    }
}
