/*
 * Stores the object's Animator at Start along with two audio clips. The four public play methods
 * have empty bodies, so calling them has no effect.
 */
using UnityEngine;

public class MouthAnimationScript : MonoBehaviour {
	private Animator anim;

	private string stateName;
	public AudioClip Lough;
	public AudioClip Jump;

	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator>();
	}
	
	public void PlayLoughSound()
    {
    }

    public void PlayJumpSound()
	{
	}

    public void PlayLoughAnimation()
	{
    }

    public void PlayJumpAnimation()
	{
	}
}
