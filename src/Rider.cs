/*
 * One second after Start, adds fade components to each part of a bicycle rider: MaterialFadeScript
 * to the bicycle, wheel, pedals, hand and legs, and SlotFadeScript to the rider.
 * MaterialFadeScript blinks every material of its MeshRenderer, alternating a 0.4 s fade to clear
 * with a 0.4 s fade back to white without end. Each frame, it puts its material array back if the
 * renderer's material is not one of them.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using Spine;
using DG.Tweening;
public class Rider : MonoBehaviour {
	public SkeletonAnimation m_Bicycle;
	public SkeletonAnimation m_Rider;
	public SkeletonAnimation m_Wheel;
	public SkeletonAnimation m_FronyPedal;
	public SkeletonAnimation m_BackPedal;
	public SkeletonAnimation m_LeftHand;
	public SkeletonAnimation m_LeftLeg;
	public SkeletonAnimation m_RightLeg;

	// Use this for initialization
	void Start () {
		// Invoke calls the method by its name, so renaming AddScript breaks this delayed call
		// without a compile error.
		Invoke ("AddScript", 1);
	}
	void AddScript(){
		m_Bicycle.gameObject.AddComponent<MaterialFadeScript> ();
		m_Rider.gameObject.AddComponent<SlotFadeScript> ();
		m_Wheel.gameObject.AddComponent<MaterialFadeScript> ();
		m_FronyPedal.gameObject.AddComponent<MaterialFadeScript> ();
		m_BackPedal.gameObject.AddComponent<MaterialFadeScript> ();
		m_LeftHand.gameObject.AddComponent<MaterialFadeScript> ();
		m_LeftLeg.gameObject.AddComponent<MaterialFadeScript> ();
		m_RightLeg.gameObject.AddComponent<MaterialFadeScript> ();
	}
}

public class MaterialFadeScript : MonoBehaviour{
	Material[] _materials;
	Material material;
	bool found;
	// Use this for initialization
	void Start () {
		// Caches the renderer's material array once; both the fades and the Update check work on
		// this array.
		_materials = this.gameObject.GetComponent<MeshRenderer> ().materials;
		StartCoroutine (DoFade (true));
	}
	IEnumerator DoFade(bool fadeOut)
	{
		
		
		Debug.Log(fadeOut);
		if (fadeOut) {
			for (int i = 0; i < _materials.Length; i++) {
				_materials [i].SetColor ("_Color", new Color (1f, 1f, 1f, 1f));
				_materials [i].DOColor (Color.clear, 0.4f).SetEase (Ease.Linear);
			}
		} else {
			for (int i = 0; i < _materials.Length; i++) {
				_materials [i].SetColor ("_Color", new Color (1f, 1f, 1f, 0f));
				_materials [i].DOColor (Color.white, 0.4f).SetEase (Ease.Linear);
			}
		}
		yield return new WaitForSeconds (0.4f);
		StartCoroutine (DoFade(!fadeOut));
	}
	void Update(){
		found = false;
		for (int i = 0; i < _materials.Length; i++) {
			// Restores the cached array whenever something else has swapped the renderer's
			// materials, so the fades stay on what is drawn.
			if (this.gameObject.GetComponent<MeshRenderer>().material == _materials[i])
				found = true;
		}
		if (!found) {
			this.gameObject.GetComponent<MeshRenderer>().materials = _materials;
		}
	}
}
