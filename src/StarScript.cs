/*
 * Makes a sprite appear as a twinkling star at random intervals. Enabling shrinks it to zero and
 * waits a random time before Flash rotates it and scales it up and back down. Each finished flash
 * schedules the next one while the star and its parent stay active, and disabling cancels the
 * waits and tweens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class StarScript : MonoBehaviour
{
    private float maxTimer = 7;
    private SpriteRenderer m_SpriteRenderer;
    private Color color;
    /// <summary>
    /// Never assigned, so it stays 0 and waits fall between 0 and 7 seconds.
    /// </summary>
    private float minTimer;
    private float spin;
    private float flashScale;

    private void Start()
    {
        if (m_SpriteRenderer == null)
        {
            m_SpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        }
        // Starting at scale zero hides the star until its first flash grows it.
        gameObject.transform.localScale = Vector2.zero;
    }

    private void OnEnable()
    {
        if (m_SpriteRenderer == null)
        {
            m_SpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        }
        gameObject.transform.localScale = Vector2.zero;

        StartCoroutine(Flash(Random.Range(minTimer, maxTimer)));
    }

    private void OnDisable()
    {
        // Pending waits and tweens stop when the camera deactivates the star; OnEnable starts a
        // fresh cycle.
        StopAllCoroutines();
        gameObject.transform.DOKill();
    }

    IEnumerator Flash(float timer)
    {
        yield return new WaitForSeconds(timer);
        m_SpriteRenderer.enabled = true;
        color = Color.white;
        m_SpriteRenderer.color = color;
        color.a = 1;
        spin = Random.Range(0.2f, 0.8f);
        flashScale = Random.Range(0.4f, 1.1f);
        // Spin lasts 0.8 + 3 × spin seconds, e.g. spin 0.5 gives 2.3 seconds, which is longer than
        // the 0.8-second scale cycle.
        gameObject.transform.DORotate(new Vector3(0, 0, Random.Range(120f, 359f)), 0.8f + spin * 3, RotateMode.FastBeyond360);
        // Grows to a random size over 0.4 seconds, then shrinks to zero over another 0.4.
        gameObject.transform.DOScale(flashScale, 0.4f).OnComplete(() =>
         {
             gameObject.transform.DOScale(0, 0.4f).OnComplete(() =>
             {
                 // Requires a parent; a new cycle is scheduled only while both objects are active
                 // in the hierarchy.
                 if (transform.parent.gameObject.activeInHierarchy && gameObject.activeInHierarchy)
                 {
                     StartCoroutine(Flash(Random.Range(minTimer, maxTimer)));
                 }
             });
         });
    }
}
