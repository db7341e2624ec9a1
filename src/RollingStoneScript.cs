using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Alrelix;

public class RollingStoneScript : MonoBehaviour
{
    public Vector2 m_StartPosition;
    public Vector2 m_FinishPosition;
    private SpriteRenderer m_SpriteRenderer;

    private float m_MoveSpeed = 2.4f; // Скорость движения.
    private float m_RotationSpeed = 180; // Скорость вращения.
    private string[] m_Ways = { "RollingStone1", "RollingStone2", "RollingStone3" }; // Имена путей.

    private void Start()
    {
        m_SpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        m_SpriteRenderer.enabled = false;
        // The first appearance is delayed by 1 to 15 seconds so stones do not all start together.
        StartCoroutine(Play(Random.Range(1f,15f)));
        Rotation();
    }

    private IEnumerator Play(float timer)
    {
        yield return new WaitForSeconds(timer);
        Move();
    }

    private void Move()
    {
        m_SpriteRenderer.enabled = true;

        gameObject.transform.localPosition = m_StartPosition; // Смена позиции.
        int way = Random.Range(0, m_Ways.Length);
        // Указываем transform, который будет перемещаться, путь, скорость перемещения, следовать одни раз и двигаться вперёд.
        WaypointProExtensions.FollowPath(gameObject.transform, m_Ways[way], m_MoveSpeed, FollowType.Once, FollowDirection.Forward);
        // Only the first path is drawn behind the scenery at order 1; the others go in front at
        // 10.
        if (way == 0)
        {
            m_SpriteRenderer.sortingOrder = 1;
        }
        else
        {
            m_SpriteRenderer.sortingOrder = 10;
        }
        // Schedules the next run 13 to 25 seconds after this one starts, which includes the travel
        // time.
        StartCoroutine(Play(Random.Range(13f, 25f)));
    }

    private void Rotation()
    {
        // Вращаем transform, который прикреплен к скрипту. Будет вращаться по часовой стрелке 360 градусов, с заданной скоростью.
        // Угол, скорость вращения и метод вращения.
        gameObject.transform.DOLocalRotate(new Vector3(0, 0, -359), 360 / m_RotationSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear).OnComplete(() =>
        {
            gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
            Rotation();
        });
    }
}
