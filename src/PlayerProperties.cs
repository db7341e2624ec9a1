/*
 * Holds references to the player's mouth script, wheel and pedal animators, and wheel transforms.
 */
using UnityEngine;

public class PlayerProperties : MonoBehaviour {
	public MouthAnimationScript MouthProperties;
	public Animator WheelsAnim;
	public Animator PedalsAnim;
	public Transform[] Wheels;
}
