/*
 * Main menu controller, exposed through a static instance set in Start. StartBicycle fills pools
 * with every rider and bicycle skin index. It then deals each promo bicycle a random index from
 * each pool, removing it so no two promo bicycles share a skin. GetNewBicycle and GetNewRider swap
 * skins: they draw a random index still in the pool and put the caller's old index back. This
 * keeps all dealt skins distinct. Each pool must hold at least as many skins as there are promo
 * bicycles.
 */
using UnityEngine;
using System.Collections.Generic;
using FenveFen;

public class MainMenuController : MonoBehaviour
{
		public static MainMenuController instance;

		public GameObject m_GenderMenu;
		public PromoBicycleScript[] m_PromoBicycleScript;
		List<int> m_Riders = new List<int> ();
		List<int> m_Bicycles = new List<int> ();
		int random;

		// Use this for initialization
		void Start ()
		{
				// PromoBicycleScript and ChoiceGenderScript reach this object through instance.
				instance = this;
				DataScript.Instance.PlayMusic ();
				StartBicycle ();
		}

		public void StartBicycle ()
		{
				// Clearing first lets ChoiceGenderScript call StartBicycle again and redeal from
				// full pools.
				m_Riders.Clear ();
				m_Bicycles.Clear ();
				for (int i = 0; i < DataScript.Instance.RiderSkins.Length; i++) {
						m_Riders.Add (i);
				}
			
				for (int i = 0; i < DataScript.Instance.BicycleSkins.Length; i++) {
						m_Bicycles.Add (i);
				}

				for (int i = 0; i < m_PromoBicycleScript.Length; i++) {
						random = Random.Range (0, m_Bicycles.Count);
						m_PromoBicycleScript [i].SetBicycle (m_Bicycles [random]);
						m_Bicycles.RemoveAt (random);
			
						random = Random.Range (0, m_Riders.Count);
						m_PromoBicycleScript [i].SetRider (m_Riders [random]);
						m_Riders.RemoveAt (random);

						m_PromoBicycleScript [i].Init ();
				}
		}

		public int GetNewBicycle (int index)
		{
				random = Random.Range (0, m_Bicycles.Count);
				int result = m_Bicycles [random];
				m_Bicycles.RemoveAt (random);
				// The old index goes back only after the draw, so the caller never gets its own
				// skin back unless the pool was otherwise empty.
				m_Bicycles.Add (index);
				return result;
		}

		public int GetNewRider (int index)
		{
				random = Random.Range (0, m_Riders.Count);
				int result = m_Riders [random];
				m_Riders.RemoveAt (random);
				m_Riders.Add (index);
				return result;
		}

		public void PlayGame ()
		{
				SceneLoader.Instance.SwitchToScene (Scenes.Map);
		}

		public void PlayGame_Boy ()
		{
				DataScript.Instance.ChoiceGender (false);
				PlayGame ();
		}

		public void PlayGame_Girl ()
		{
				DataScript.Instance.ChoiceGender (true);
				PlayGame ();
		}
}
