/*
 * Animates a spotlight sprite so that it flickers and sways without stopping. Start tints the
 * sprite and launches two independent loops. Light fades the alpha between 0.4 and 1 with DOTween.
 * Rotate swings the z rotation between -10 and 7 degrees. Each loop starts the next step from its
 * tween's OnComplete callback by starting a new coroutine with the direction flipped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SpotlightingScript : MonoBehaviour
{

    /// <summary>
    /// Must be assigned before Start runs, because Start writes its color straight away.
    /// </summary>
    public SpriteRenderer m_SpriteRenderer;
    /// <summary>
    /// Shared by each Light step; only its alpha is changed after Start sets it.
    /// </summary>
    Color color;
    // starting times of rt or lt rotations
    float minTimer = 0.3f;
    /// <summary>
    /// Rotate's delay is picked once in Start from this range and then reused for every swing.
    /// </summary>
    float maxTimer = 1f;

    //initial position of sprite
    Vector3 start = new Vector3(0, 0, -10);
    //final position of sprite rotation
    Vector3 finish = new Vector3(0, 0, 7);

    void Start()
    {
        // A warm, slightly yellow tint at full opacity; Light later changes only its alpha.
        color = new Color(1f, 250f / 255f, 191f / 255f, 1f);
        m_SpriteRenderer.color = color;
        StartCoroutine(Light(true));
        StartCoroutine(Rotate(Random.Range(minTimer, maxTimer), false));
    }

    //bool to recognize light or dark side
    IEnumerator Light(bool direction)
    {
        // A short pause before each fade, so Light yields at least once before the next tween
        // starts.
        yield return new WaitForSeconds(0.02f);
        if (direction)
        {
            color.a = 0.4f;
            // Each fade lasts a random 0.2 to 0.4 seconds. Its completion starts the opposite
            // fade, so the flicker repeats with no end condition.
            m_SpriteRenderer.DOColor(color, Random.Range(0.2f, 0.4f)).OnComplete(() =>
            {
                StartCoroutine(Light(!direction));
            });
        }
        else
        {
            color.a = 1f;
            m_SpriteRenderer.DOColor(color, Random.Range(0.2f, 0.4f)).OnComplete(() =>
            {
                StartCoroutine(Light(!direction));
            });
        }
    }

    //tilting left and right
    IEnumerator Rotate(float timer, bool direction)
    {
        // With timer = 0.5, each swing is a 0.5 s wait followed by a 2 s rotation, so a full
        // left-and-right cycle takes 5 s.
        yield return new WaitForSeconds(timer);
        //right tilt
        if (direction)
        {
            // DORotate targets absolute Euler angles, and RotateMode.Fast takes the shortest way,
            // so the sprite swings between -10 and 7 degrees on z instead of turning all the way
            // round.
            transform.gameObject.transform.DORotate(start, 2, RotateMode.Fast).OnComplete(() =>
            {

                StartCoroutine(Rotate(timer, !direction));
            });
        }
        //left tilt
        else
        {
            // Start passes false, so the first swing goes toward finish.
            transform.gameObject.transform.DORotate(finish, 2, RotateMode.Fast).OnComplete(() =>
            {

                StartCoroutine(Rotate(timer, !direction));
            });
        }
    }
}
