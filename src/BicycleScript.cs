using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Drives the rider's bicycle visuals: wheel and pedal texture scrolling, pedal rotation, frame
/// skins, and forwards speech, jump and fade calls to the rider and effects components.
/// </summary>
public class BicycleScript : MonoBehaviour
{
    public Transform Rider;
    public Transform[] Wheels;
    public Transform[] Pedals;
    private SpriteRenderer BicycleSR;
    public Transform[] Frames;
    public Transform BicycleFrame;
    public Transform ChildSeat;

    public Transform StraightPedals;
    public Transform InclinedPedals;
    public List<SpriteRenderer> Parts;

    private Vector3 pedalBounceSpeed;
    private Vector3 pedalBufferSpeed;

    private EffectsScript effectsScript;

    public void Start()
    {
        effectsScript = GetComponent<EffectsScript>();
        ShowPedals(false);
    }
    public void StartRiding()
    {
        // The finger tutorial is shown only while this counter is zero; RidingAfterJump sets it to
        // 1 so later landings skip it.
        if (DataScript.Instance.m_StarsForFinger == 0)
        {
            InitFingerTutor();
        }
    }

    public void InitFingerTutor()
    {
        effectsScript.InitFingerTutor();
        effectsScript.TweenFingerTutor();
    }

    /// <summary>
    /// Called on each landing. The first landing with the counter at zero shows the tutorial and
    /// clears the condition, so it appears once per counter reset.
    /// </summary>
    public void RidingAfterJump()
    {
        if (DataScript.Instance.m_StarsForFinger == 0)
        {
            InitFingerTutor();
            DataScript.Instance.m_StarsForFinger = 1;
        }
        effectsScript.CoutnParticles(Pedals[0]);
        effectsScript.CoutnParticles(Pedals[1]);
    }

    /// <summary>
    /// Scrolls the wheel texture horizontally by speed each call, so the offset keeps growing; a
    /// speed of 0 leaves the wheels still.
    /// </summary>
    public void SetWheelSpeed(float speed)
    {
        foreach (var t in Wheels)
        {
            // Reading .material gives each renderer its own material instance, so only this
            // bicycle's wheels scroll.
            t.GetComponent<SkinnedMeshRenderer>().material.mainTextureOffset += new Vector2(speed, 0);
        }
    }

    /// <summary>
    /// Once the pedal texture offset reaches magnitude 1 the offset stops changing and the pedals
    /// are only rotated (0 or 180 degrees by reverse); below that the offset scrolls down by speed
    /// each call.
    /// </summary>
    public void SetPedalSpeed(float speed, bool reverse)
    {
        if (Mathf.Abs(Pedals[0].GetComponent<SkinnedMeshRenderer>().material.mainTextureOffset.y) >= 1.0f)
        {
            if (reverse)
            {
                SetPedalRotation(new Vector3(0.0f, 0.0f, 0.0f));
            }
            else
            {
                SetPedalRotation(new Vector3(0.0f, 0.0f, 180.0f));
            }
        }
        else
        {
            SetPedalRotation(new Vector3(0.0f, 0.0f, 0.0f));
            foreach (Transform t in Pedals)
            {
                // Offsets only decrease here, so with positive speed the magnitude climbs towards
                // 1 and then the first branch takes over for good.
                t.GetComponent<SkinnedMeshRenderer>().material.mainTextureOffset -= new Vector2(0, speed);
            }
        }
    }

    public void SetPedalRotation(Vector3 rotation)
    {
        foreach (Transform t in Pedals)
        {
            // Each call starts a new 0.1 s tween, and this runs every frame through SetPedalSpeed.
            t.DOLocalRotate(rotation, 0.1f);
        }
    }

    /// <summary>
    /// Location-specific frame sprite chosen by colorId, then tinted by DataScript.
    /// </summary>
    public void SetBicycleSkin(Sprite sprite, int colorId)
    {
        var renderer = BicycleFrame.GetComponent<SpriteRenderer>();
        renderer.sprite = DataScript.Instance.GetSprite("BicycleLevel", 0, colorId, sprite);
        DataScript.Instance.SetColor(renderer);
    }

    /// <summary>
    /// Exactly one of the two pedal sets is visible: true shows the straight set, false the
    /// inclined one.
    /// </summary>
    public void ShowPedals(bool show)
    {
        StraightPedals.gameObject.SetActive(show);
        InclinedPedals.gameObject.SetActive(!show);
    }

    /// <summary>
    /// Frames 2 to 4 get sprites for indices 2 to 4; index 5 goes to the skinned mesh as a texture,
    /// so that sprite must have a readable texture.
    /// </summary>
    public void SetBicycleSkin(Sprite sprite, SkinnedMeshRenderer tremproRenderer)
    {
        Frames[2].GetComponent<SpriteRenderer>().sprite = DataScript.Instance.GetSprite("Skin", 2, sprite);
        Frames[3].GetComponent<SpriteRenderer>().sprite = DataScript.Instance.GetSprite("Skin", 3, sprite);
        Frames[4].GetComponent<SpriteRenderer>().sprite = DataScript.Instance.GetSprite("Skin", 4, sprite);
        tremproRenderer.material.mainTexture = DataScript.Instance.GetSprite("Skin", 5, sprite).texture;
    }

    public void NextSkinForBicycle(Sprite sprite)
    {
        Frames[2].GetComponent<SpriteRenderer>().sprite = DataScript.Instance.GetSprite("NextSkin", 2, sprite);
        Frames[3].GetComponent<SpriteRenderer>().sprite = DataScript.Instance.GetSprite("NextSkin", 3, sprite);
        Frames[4].GetComponent<SpriteRenderer>().sprite = DataScript.Instance.GetSprite("NextSkin", 4, sprite);
    }

    /// <summary>
    /// The sound and the rider's speech use the same clip name so voice and lip animation match.
    /// </summary>
    public void SayBeforeAd()
    {
        AudioController.PlaySound("hp-5", AudioController.StreamGroup.FX, 1, false, 1);
        Say("hp-5");
    }

    public void SayAfterAd()
    {
        AudioController.PlaySound("hp-6", AudioController.StreamGroup.FX, 1, false, 1);
        Say("hp-6");
    }

    public void Say(string name)
    {
        ((SpineSpriteController)Rider.GetComponent("SpineSpriteController")).SetToSpeak(name);
    }

    public void Jump()
    {
        ((SpineSpriteController)Rider.GetComponent("SpineSpriteController")).Jump();
    }

    public void StarReady()
    {
        ((SpineSpriteController)Rider.GetComponent("SpineSpriteController")).StarReady();
    }

    public void Fade()
    {
        ((EffectsScript)GetComponent("EffectsScript")).FadeSquirrel(Rider);
    }
}
