/*
 * Whenever the object is enabled, gives its sprite DataScript.Instance.m_Material and cycles the
 * material's _Hue from 0 to 1 over 1.5 s in a linear loop, with each pass starting the next as a
 * new coroutine.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;


public class PolarLightingScript : MonoBehaviour
{

    SpriteRenderer m_SpriteRenderer;

    void MyStart()
    {
        m_SpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        m_SpriteRenderer.material = DataScript.Instance.m_Material;
        StartCoroutine(ChangeColor(m_SpriteRenderer, 1, 1.5f));
    }

    void OnEnable()
    {
        MyStart();
    }

    IEnumerator ChangeColor(SpriteRenderer _spriterenderer, float _value, float _timer)
    {
        _spriterenderer.material.SetFloat("_Hue", 0);
        _spriterenderer.material.DOFloat(_value, "_Hue", _timer).SetEase(Ease.Linear);
        yield return new WaitForSeconds(_timer);
        // The next pass always tweens to 1, whatever _value the first pass received.
        StartCoroutine(ChangeColor(_spriterenderer, 1, _timer));
    }


}
