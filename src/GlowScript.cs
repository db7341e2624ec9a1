/*
 * Makes a sprite pulse by tweening its material's "_Hue" float back and forth between 0 and 0.05,
 * 1.25 seconds each way. Enabling starts the cycle from 0, and disabling stops the coroutine
 * chain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GlowScript : MonoBehaviour
{
    private SpriteRenderer m_SpriteRenderer;
    

    private void MyStart()
    {
        m_SpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        // Reading .material gives this renderer its own material instance, so the hue change does
        // not touch other sprites.
        StartCoroutine(ChangeColor(m_SpriteRenderer, 0.05f, 1.25f, true));
    }

    private void OnEnable()
    {
        MyStart();
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// One half-cycle: set the start value, tween to _value linearly, wait _timer seconds, then
    /// start a new coroutine for the opposite direction before this one finishes.
    /// </summary>
    IEnumerator ChangeColor(SpriteRenderer _spriterenderer, float _value, float _timer, bool direction)
    {
        if (direction)
        {
            _spriterenderer.material.SetFloat("_Hue", 0);
            _spriterenderer.material.DOFloat(_value, "_Hue", _timer).SetEase(Ease.Linear);
        }
        else
        {
            _spriterenderer.material.SetFloat("_Hue", 0.05f);
            _spriterenderer.material.DOFloat(_value, "_Hue", _timer).SetEase(Ease.Linear);
        }
        yield return new WaitForSeconds(_timer);
        if (direction)
        {
            StartCoroutine(ChangeColor(_spriterenderer, 0, _timer, !direction));
        }
        else
        {
            StartCoroutine(ChangeColor(_spriterenderer, 0.05f, _timer, !direction));
        }
    }
}
