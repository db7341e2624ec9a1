/*
 * Drives a rider-on-bicycle figure made of eight Spine skeleton children: rider, frame, wheel, two
 * pedals, a hand and two legs. It applies skins, colors, mirroring and sorting orders to the
 * parts, and starts the same animation on track 0 of each. Jump and SetPedalSpeed change animation
 * time scales. MyStart finds the parts and is called lazily by Flip, SetBicycleSkin, Fade and
 * SetOrder when they find the parts missing. Fade tweens the alpha of every part's materials
 * except the rider's. While that tween runs, Update copies the first material's color into the
 * rider's slots.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using System.Collections.Generic;
using DG.Tweening;
using Arcade;

public partial class BicycleScript : MonoBehaviour {
	/// <summary>
	/// Ground probes; ArcadeController casts its ground rays down from each of these.
	/// </summary>
	public Transform[] Wheels;

	SkeletonAnimation m_Bicycle;
	SkeletonAnimation m_Rider;
	SkeletonAnimation m_Wheel;
	SkeletonAnimation m_FrontPedal;
	SkeletonAnimation m_BackPedal;
	SkeletonAnimation m_LeftHand;
	SkeletonAnimation m_LeftLeg;
	SkeletonAnimation m_RightLeg;

	/// <summary>
	/// Last color index given to SetColor, returned by GetColor.
	/// </summary>
	int m_Color = 0;

	bool isJump = false;
	bool isFade = false;
	/// <summary>
	/// Materials of the seven non-rider parts, filled by LoadAllMaterials and tweened by Fade.
	/// </summary>
	private List<Material> m_AllMaterials;
	private Sequence playerFade;

	Material[] m_Materials;

	/// <summary>
	/// Rider skeleton slots, tinted from Update while a fade runs.
	/// </summary>
	Slot[] m_SLots;

	/// <summary>
	/// Gates SetPedalSpeed. Set in MyStart when an arcade controller exists, and when a StartRiding
	/// animation ends.
	/// </summary>
	public bool isMove = false;

	/// <summary>
	/// The rider has no materials in the fade list, so its slots take the first faded material's
	/// color each frame until the sequence stops.
	/// </summary>
	void Update () {
		if((playerFade != null) && playerFade.IsActive()){
			for (int i = 0; i < m_SLots.Length; i++) {
				m_SLots[i].SetColor( m_AllMaterials[0].color );
			}
		}
	}

	/// <summary>
	/// Finds the eight part children and hooks the frame's animation End event.
	/// </summary>
	void MyStart () {
		m_Bicycle = transform.FindChild("Bicycle").GetComponent<SkeletonAnimation>();
		m_Rider = transform.FindChild("Rider").GetComponent<SkeletonAnimation>();
		m_Wheel = transform.FindChild("Wheel").GetComponent<SkeletonAnimation>();
		m_FrontPedal = transform.FindChild("FrontPedal").GetComponent<SkeletonAnimation>();
		m_BackPedal = transform.FindChild("BackPedal").GetComponent<SkeletonAnimation>();
		m_LeftHand = transform.FindChild("LeftHand").GetComponent<SkeletonAnimation>();
		m_LeftLeg = transform.FindChild("LeftLeg").GetComponent<SkeletonAnimation>();
		m_RightLeg = transform.FindChild("RightLeg").GetComponent<SkeletonAnimation>();
		// Initialize creates the animation state when it is missing, so the End handler can be
		// attached.
		if (m_Bicycle.state == null) {
			m_Bicycle.Initialize (false);
		}
		m_Bicycle.state.End += OnEnd;
		if(ArcadeController.Instance != null){
			isMove = true;
		}
		// The delay gives the renderers time to create their materials; a Fade that comes first
		// loads the list and slot array itself.
		Invoke("LoadAllMaterials", 0.5f);
		Invoke("LoadAllSlots", 0.5f);

	}

	/// <summary>
	/// Only the frame's track is listened to. The end of EndRiding switches all parts to the Idle
	/// loop, and the end of StartRiding switches them to the Riding loop and enables movement
	/// speeds.
	/// </summary>
	void OnEnd (TrackEntry trackEntry){
		if (trackEntry.animation.name == "EndRiding")
		{
			Stop ();
		}
		else if (trackEntry.animation.name == "StartRiding")
		{
			StartRiding();
			isMove = true;
		}

	}

	void LoadAllSlots(){
		m_SLots = m_Rider.skeleton.Slots.Items;
	}

	/// <summary>
	/// Gathers the materials of every part except the rider into one list, in part order, for Fade.
	/// </summary>
	void LoadAllMaterials(){
		m_AllMaterials = new List<Material>();
		m_Materials = m_Bicycle.GetComponent<MeshRenderer>().materials;
		for (int i = 0; i < m_Materials.Length; i++) {
			m_AllMaterials.Add(m_Materials[i]);
		}
		m_Materials = m_Wheel.GetComponent<MeshRenderer>().materials;
		for (int i = 0; i < m_Materials.Length; i++) {
			m_AllMaterials.Add(m_Materials[i]);
		}
		m_Materials = m_FrontPedal.GetComponent<MeshRenderer>().materials;
		for (int i = 0; i < m_Materials.Length; i++) {
			m_AllMaterials.Add(m_Materials[i]);
		}
		m_Materials = m_BackPedal.GetComponent<MeshRenderer>().materials;
		for (int i = 0; i < m_Materials.Length; i++) {
			m_AllMaterials.Add(m_Materials[i]);
		}
		m_Materials = m_LeftHand.GetComponent<MeshRenderer>().materials;
		for (int i = 0; i < m_Materials.Length; i++) {
			m_AllMaterials.Add(m_Materials[i]);
		}
		m_Materials = m_LeftLeg.GetComponent<MeshRenderer>().materials;
		for (int i = 0; i < m_Materials.Length; i++) {
			m_AllMaterials.Add(m_Materials[i]);
		}
		m_Materials = m_RightLeg.GetComponent<MeshRenderer>().materials;
		for (int i = 0; i < m_Materials.Length; i++) {
			m_AllMaterials.Add(m_Materials[i]);
		}
	}

	public void HideRider(){
		m_Rider.gameObject.SetActive(false);
		m_LeftHand.gameObject.SetActive(false);
		m_LeftLeg.gameObject.SetActive(false);
		m_RightLeg.gameObject.SetActive(false);
	}

	public void ViewRider(){
		m_Rider.gameObject.SetActive(true);
		m_LeftHand.gameObject.SetActive(true);
		m_LeftLeg.gameObject.SetActive(true);
		m_RightLeg.gameObject.SetActive(true);
	}

	/// <summary>
	/// Tints the named color slots of the frame and wheel skeletons with DataScript's color at
	/// index. Other slots keep their color.
	/// </summary>
	public void SetColor(int index){
		m_Color = index;
		Color color = DataScript.Instance.m_Colors[index];
		foreach (Slot slot in m_Bicycle.Skeleton.slots){
			if(slot.data.name == "body color"){
				slot.SetColor(color);
			}
			if(slot.data.name == "cepka color"){
				slot.SetColor(color);
			}
		}
		foreach (Slot slot in m_Wheel.Skeleton.slots){
			if(slot.data.name == "nakladka color"){
				slot.SetColor(color);
			}
			if(slot.data.name == "koleso per color"){
				slot.SetColor(color);
			}
			if(slot.data.name == "koleso zad color"){
				slot.SetColor(color);
			}
		}
	}

	/// <summary>
	/// Mirrors all eight skeletons together so parts stay aligned.
	/// </summary>
	public void Flip(bool value){
		
		if(m_Bicycle == null){
			MyStart();
		}
		m_Rider.Skeleton.flipX = value;
		m_LeftHand.Skeleton.flipX = value;
		m_LeftLeg.Skeleton.flipX = value;
		m_RightLeg.Skeleton.flipX = value;

		m_Bicycle.Skeleton.flipX = value;
		m_Wheel.Skeleton.flipX = value;
		m_FrontPedal.Skeleton.flipX = value;
		m_BackPedal.Skeleton.flipX = value;
	}

	/// <summary>
	/// Color is applied before the skin; only the four bicycle parts get the skin, not the rider.
	/// </summary>
	public void SetBicycleSkin(string skin, int color){
		if(m_Bicycle == null){
			MyStart();
		}
		SetColor(color);
		m_Bicycle.Skeleton.SetSkin(skin);
		m_Wheel.Skeleton.SetSkin(skin);
		m_FrontPedal.Skeleton.SetSkin(skin);
		m_BackPedal.Skeleton.SetSkin(skin);
	}

	public int GetColor(){
		return m_Color;
	}

	/// <summary>
	/// If the root object has a PolygonCollider2D, its first path is replaced with the collider
	/// shape for index, so hits match the rider's outline.
	/// </summary>
	public void SetRiderSkin(string skin, int index){
		PolygonCollider2D col = m_Bicycle.transform.parent.gameObject.GetComponent<PolygonCollider2D>();
		if(col != null)
			col.SetPath(0, DataScript.Instance.PlayerColliders[index].GetPath(0));
		
		
		m_Rider.Skeleton.SetSkin(skin);
		m_LeftHand.Skeleton.SetSkin(skin);
		m_LeftLeg.Skeleton.SetSkin(skin);
		m_RightLeg.Skeleton.SetSkin(skin);
	}

	public void StartRiding(){
		m_Rider.state.SetAnimation(0, "Riding", true);
		m_LeftHand.state.SetAnimation(0, "Riding", true);
		m_LeftLeg.state.SetAnimation(0, "Riding", true);
		m_RightLeg.state.SetAnimation(0, "Riding", true);

		m_Bicycle.state.SetAnimation(0, "Riding", true);
		m_Wheel.state.SetAnimation(0, "Riding", true);
		m_FrontPedal.state.SetAnimation(0, "Riding", true);
		m_BackPedal.state.SetAnimation(0, "Riding", true);
	}

	public void Stop(){
		m_Rider.state.SetAnimation(0, "Idle", true);
		m_LeftHand.state.SetAnimation(0, "Idle", true);
		m_LeftLeg.state.SetAnimation(0, "Idle", true);
		m_RightLeg.state.SetAnimation(0, "Idle", true);

		m_Bicycle.state.SetAnimation(0, "Idle", true);
		m_Wheel.state.SetAnimation(0, "Idle", true);
		m_FrontPedal.state.SetAnimation(0, "Idle", true);
		m_BackPedal.state.SetAnimation(0, "Idle", true);
	}

	/// <summary>
	/// Non-looping, so its end fires OnEnd, which switches to Idle.
	/// </summary>
	public void EndMove(){
		m_Rider.state.SetAnimation(0, "EndRiding", false);
		m_LeftHand.state.SetAnimation(0, "EndRiding", false);
		m_LeftLeg.state.SetAnimation(0, "EndRiding", false);
		m_RightLeg.state.SetAnimation(0, "EndRiding", false);

		m_Bicycle.state.SetAnimation(0, "EndRiding", false);
		m_Wheel.state.SetAnimation(0, "EndRiding", false);
		m_FrontPedal.state.SetAnimation(0, "EndRiding", false);
		m_BackPedal.state.SetAnimation(0, "EndRiding", false);

	}

	/// <summary>
	/// Non-looping, so its end fires OnEnd, which starts the Riding loop and sets isMove.
	/// </summary>
	public void StartMove(){
		m_Rider.state.SetAnimation(0, "StartRiding", false);
		m_LeftHand.state.SetAnimation(0, "StartRiding", false);
		m_LeftLeg.state.SetAnimation(0, "StartRiding", false);
		m_RightLeg.state.SetAnimation(0, "StartRiding", false);

		m_Bicycle.state.SetAnimation(0, "StartRiding", false);
		m_Wheel.state.SetAnimation(0, "StartRiding", false);
		m_FrontPedal.state.SetAnimation(0, "StartRiding", false);
		m_BackPedal.state.SetAnimation(0, "StartRiding", false);
	}

	/// <summary>
	/// Undoes Jump. The wheel is not touched by either method, so it keeps the speed set by
	/// SetWheelSpeed.
	/// </summary>
	public void RidingAfterJump(){
		m_Rider.state.TimeScale = 1f;
		m_Rider.state.SetAnimation(0, "Riding", true);
		m_LeftHand.state.TimeScale = 1f;
		m_LeftLeg.state.TimeScale = 1f;
		m_RightLeg.state.TimeScale = 1f;

		m_Bicycle.state.TimeScale = 1f;
		m_FrontPedal.state.TimeScale = 1f;
		m_BackPedal.state.TimeScale = 1f;
	}

	/// <summary>
	/// Holds the rider in Idle and slows the limbs, frame and pedals to 0.01 speed, nearly freezing
	/// the pose in the air. This state TimeScale is separate from the component timeScale set by
	/// SetPedalSpeed, and the two multiply.
	/// </summary>
	public void Jump(){
		m_Rider.state.SetAnimation(0, "Idle", true);
		m_LeftHand.state.TimeScale = 0.01f;
		m_LeftLeg.state.TimeScale = 0.01f;
		m_RightLeg.state.TimeScale = 0.01f;

		m_Bicycle.state.TimeScale = 0.01f;
		m_FrontPedal.state.TimeScale = 0.01f;
		m_BackPedal.state.TimeScale = 0.01f;
	}

	/// <summary>
	/// Plays the speaking animation on track 1 above the riding track, then clears that track 0.2 s
	/// before the audio clip ends.
	/// </summary>
	public void Say(string audio){
		m_Rider.state.SetAnimation(1, "Saying", true);
		DOVirtual.DelayedCall (
			LanguageAudio.GetSoundByName(audio, true).length - 0.2f, 
			() => {
				m_Rider.state.ClearTrack(1);
			}
		);
		
	}

	public void SetWheelSpeed(float speed){
		m_Wheel.timeScale = speed;
	}

	public void SetPedalSpeed(float speed, bool change = false){
		// Speeds change only while moving unless forced. In arcade mode the rider body and hand keep
		// their own speed.
		if(isMove || change){
			m_LeftLeg.timeScale = speed;
			m_RightLeg.timeScale = speed;
			m_FrontPedal.timeScale = speed;
			m_BackPedal.timeScale = speed;
			if(ArcadeController.Instance == null)
				m_Rider.timeScale = m_LeftHand.timeScale = speed;
			m_Bicycle.timeScale = speed;
		}
		
	}

	/// <summary>
	/// Flashes the figure three times. Each 0.85 s loop fades to low alpha over 0.4 s (0.25 s down
	/// to 0.05 for materials whose texture is named LeftLeg) and back to opaque from 0.45 s, about
	/// 2.55 s in all. If the delayed loaders have not run yet, they are called here first.
	/// </summary>
	public void Fade(){
		if(m_Bicycle == null){
			MyStart();
		}
		if(m_AllMaterials == null){
			LoadAllMaterials();
			LoadAllSlots();
		}
		playerFade = DOTween.Sequence();
		playerFade.SetLoops(3);
		playerFade.SetAutoKill(true);
		foreach (Material material in m_AllMaterials) {
			if(material.mainTexture.name == "LeftLeg"){
				playerFade.Insert(0f, material.DOColor(new Color(1f, 1f, 1f, 0.05f), "_Color", 0.25f).SetEase(Ease.Linear));
				playerFade.Insert(0.45f, material.DOColor(new Color(1f, 1f, 1f, 1f), "_Color", 0.4f).SetEase(Ease.Linear));
			}
			else{
				playerFade.Insert(0f, material.DOColor(new Color(1f, 1f, 1f, 0.2f), "_Color", 0.4f).SetEase(Ease.Linear));
				playerFade.Insert(0.45f, material.DOColor(new Color(1f, 1f, 1f, 1f), "_Color", 0.4f).SetEase(Ease.Linear));
			}
		}

	}

	/// <summary>
	/// Sets draw order relative to order: left leg lowest, then hand, wheel and back pedal (+1),
	/// frame (+2), front pedal (+4), right leg (+5) and rider on top (+6).
	/// </summary>
	public void SetOrder(int order){
		if(m_Bicycle == null){
			MyStart();
		}
		m_Rider.gameObject.GetComponent<Renderer>().sortingOrder = order + 6;
		m_LeftHand.gameObject.GetComponent<Renderer>().sortingOrder = order + 1;
		m_LeftLeg.gameObject.GetComponent<Renderer>().sortingOrder = order;
		m_RightLeg.gameObject.GetComponent<Renderer>().sortingOrder = order + 5;

		m_Bicycle.gameObject.GetComponent<Renderer>().sortingOrder = order + 2;
		m_Wheel.gameObject.GetComponent<Renderer>().sortingOrder = order + 1;
		m_FrontPedal.gameObject.GetComponent<Renderer>().sortingOrder = order + 4;
		m_BackPedal.gameObject.GetComponent<Renderer>().sortingOrder = order + 1;
	}

}
