/*
 * Each Clip call fires the ClipEyes trigger with a 20% chance.
 */
using UnityEngine;

public class PlayerClipEyes : MonoBehaviour {

	public Animator Anim;
	public void Clip()
    {
		if (Random.value < 0.2f)
		{
			Anim.SetTrigger("ClipEyes");
		}
    }
}
