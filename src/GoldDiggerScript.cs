/*
 * Walks a Spine-animated child back and forth between three points forever, playing a
 * carrying-gold animation one way and an empty-handed one on the way back. Start finds the child,
 * records its base scale and derives the middle scale factor, then starts StartMove. Each
 * StartMove call plays one leg as two chained DOTween moves, resizing the child alongside. The
 * last tween's callback starts StartMove again with the direction flipped.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Spine.Unity;

public class GoldDiggerScript : MonoBehaviour {

    private SkeletonAnimation m_SkeletonAnimation;
    public Transform m_Start, m_Middle, m_Finish;


    public float m_MinTimer = 15, m_MaxTimer = 15.5f;


    private float m_Speed = 0.5f;
    /// <summary>
    /// Scale factors applied to the base scale at the start and finish points; the middle factor is
    /// set in Start.
    /// </summary>
    private float m_StartX = 0.65f, m_MiddleX, m_FinishX = 1.0f;
    private float scale;
    private float duration;


    private void Start() {


        m_SkeletonAnimation = gameObject.transform.FindChild("Cat").GetComponent<SkeletonAnimation>();
        if (m_SkeletonAnimation.state == null)
        {
            m_SkeletonAnimation.Initialize(false);
        }
        scale = m_SkeletonAnimation.transform.localScale.x;
        // Midpoint of the two factors: 0.65 + (1.0 - 0.65) / 2 = 0.825.
        m_MiddleX = m_StartX + (m_FinishX - m_StartX) / 2;
        








        StartCoroutine(StartMove(true));
    }
    private IEnumerator StartMove(bool direction) {


        if (direction) {

            m_SkeletonAnimation.state.SetAnimation(0, "WalkWithGold", true);
            // Negative x mirrors the child on the outbound leg; the return leg uses positive x.
            m_SkeletonAnimation.transform.localScale = new Vector2(-scale * m_StartX, scale * m_StartX);
            yield return new WaitForSeconds(0.05f);
            m_SkeletonAnimation.transform.localPosition = m_Start.localPosition;

            // One random length between m_MinTimer and m_MaxTimer, 15 to 15.5 seconds by default,
            // is used for both halves of this leg.
            duration = UnityEngine.Random.Range(m_MinTimer, m_MaxTimer);

            m_SkeletonAnimation.transform.DOScaleX(-scale * m_MiddleX, duration);
            m_SkeletonAnimation.transform.DOScaleY(scale* m_MiddleX, duration);


            m_SkeletonAnimation.transform.DOLocalMove(m_Middle.localPosition,   duration, false).SetEase(Ease.Linear).OnComplete(delegate {


                m_SkeletonAnimation.transform.DOScaleX(-scale * m_FinishX, duration);
                m_SkeletonAnimation.transform.DOScaleY(scale * m_FinishX, duration);

                m_SkeletonAnimation.transform.DOLocalMove(m_Finish.localPosition, duration, false).SetEase(Ease.Linear).OnComplete(delegate {
                    StartCoroutine(StartMove(!direction));
                });
            });
        }
        else {

            m_SkeletonAnimation.state.SetAnimation(0, "WalkWithoutGold", true);
            m_SkeletonAnimation.transform.localScale = new Vector2(scale * m_FinishX, scale * m_FinishX);
            yield return new WaitForSeconds(0.05f);
            m_SkeletonAnimation.transform.localPosition = m_Finish.localPosition;
            duration = UnityEngine.Random.Range(m_MinTimer, m_MaxTimer);

            m_SkeletonAnimation.transform.DOScaleX(scale * m_MiddleX, duration);
            m_SkeletonAnimation.transform.DOScaleY(scale* m_MiddleX, duration);
            

            // On the way back each move draws its own random length while scaling keeps duration,
            // so the move and the resize can finish up to the range width (0.5 seconds by default)
            // apart.
            m_SkeletonAnimation.transform.DOLocalMove(m_Middle.localPosition, UnityEngine.Random.Range(m_MinTimer, m_MaxTimer), false).SetEase(Ease.Linear).OnComplete(delegate {


                m_SkeletonAnimation.transform.DOScaleX(scale * m_StartX, duration);
                m_SkeletonAnimation.transform.DOScaleY(scale*m_StartX, duration);

                m_SkeletonAnimation.transform.DOLocalMove(m_Start.localPosition, UnityEngine.Random.Range(m_MinTimer, m_MaxTimer), false).SetEase(Ease.Linear).OnComplete(delegate {
                    StartCoroutine(StartMove(!direction));

                });

            });



        }





    }
}
