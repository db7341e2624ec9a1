/*
 * Menu decoration: a bicycle that rides a fixed route over a hill to a tree and then to a finish
 * point. Init waits a random 0–5 s before Go. Go resets position and scale, picks a speed and
 * starts stage 1. FixedUpdate treats the bicycle as arrived once its distance to the stage target
 * has not changed for 20 fixed steps. On step 20 it flips or rotates the sprite, and on the next
 * step it starts the following leg. Stage 3 hands over to LastMove after 1 s, and stage 4
 * reschedules Init, so the ride repeats. Between these hand-offs, stage 5 idles.
 */
using UnityEngine;
using DG.Tweening;

public class PromoBicycleScript : MonoBehaviour
{
		public GameObject Hill;
		public Transform m_StartPosition;
		public Transform m_MoveToHillPosition;
		public Transform m_StartHillPosition;
		public Transform m_MoveToTreePosition;
		public Transform m_StartTreePosition;
		public Transform FinishPosition;
		public int m_SortingOrder;
		public float m_Speed = 1;
		Vector2 m_StartScale = new Vector2 (0.2f, 0.2f);
		/// <summary>
		/// These stay -1 until SetBicycle and SetRider run, and they are handed back to the pools
		/// on the next lap.
		/// </summary>
		int m_IDBicycle = -1;
		int m_IDRider = -1;
		/// <summary>
		/// Stage 0 means no lap has been ridden yet, and 5 means waiting on a pending Invoke.
		/// </summary>
		int stage;
		// 1 : move to hill
		//2 : move to start hill
		//3 : move to tree
		//4 : finish
		BicycleScript m_BicycleScript;
		/// <summary>
		/// ChekMove uses these two fields to count consecutive fixed steps with no change in
		/// distance.
		/// </summary>
		float lastDistance;
		int count;

		void Start ()
		{
				m_BicycleScript = gameObject.transform.FindChild ("Bicycle").GetComponent <BicycleScript> ();
		}

		public void SetBicycle (int index)
		{
				m_IDBicycle = index;
				m_BicycleScript.SetBicycleSkin (DataScript.Instance.BicycleSkins [index], Random.Range (0, DataScript.Instance.m_Colors.Length));
		}

		public void SetRider (int index)
		{
				m_IDRider = index;
				m_BicycleScript.SetRiderSkin (DataScript.Instance.RiderSkins [index], 0);
		}

		public void Init ()
		{
				Invoke ("Go", Random.Range (0f, 5f));
		}

		void Go ()
		{
				m_BicycleScript.Flip (false);
				m_BicycleScript.SetOrder (m_SortingOrder);
				// From the second lap on, the current skins are swapped for unused ones from
				// MainMenuController's pools.
				if (stage != 0) {
						SetBicycle (MainMenuController.instance.GetNewBicycle (m_IDBicycle));
						SetRider (MainMenuController.instance.GetNewRider (m_IDRider));
				}
				gameObject.transform.localPosition = m_StartPosition.localPosition;
				gameObject.transform.localScale = m_StartScale;	
				// Speed scales both the path speed and the tween durations. For example, 1.1
				// shrinks the 1.4 s scale-up to about 1.27 s.
				m_Speed = Random.Range (.85f, 1.1f);
				transform.FollowPathToPoint ("Second", m_MoveToHillPosition.position, m_Speed).SetSmoothLookForward (true, 4 * m_Speed);

				transform.DOScale (0.25f, 1.4f / m_Speed).SetEase (Ease.Linear);
				stage = 1;
				lastDistance = 0;
				count = 0;
		}

		void ChekMove (Vector2 target)
		{
				// An exact float comparison, so count grows only while the position does not
				// change at all between fixed steps.
				if (lastDistance == Vector2.Distance (transform.position, target)) {
						count++;
				} else {
						lastDistance = Vector2.Distance (transform.position, target);
						count = 0;
				}
		}

		void FixedUpdate ()
		{
				switch (stage) {
				case 1:
						ChekMove (m_MoveToHillPosition.position);

						// Count reaches 20 on one step and 21 on the next, so the flip happens one
						// step before the next leg begins.
						if (count >= 20) {
								if (count == 20) {
										m_BicycleScript.Flip (true);
										m_BicycleScript.SetOrder (m_SortingOrder + 50);
								} else {
										transform.FollowPathToPoint ("Second", m_StartHillPosition.position, m_Speed * 1.5f).SetSmoothLookForward (true, 4 * m_Speed);
										stage = 2;
								}
						}
						break;
				case 2:
						ChekMove (m_StartHillPosition.position);
						if (count >= 20) {
								if (count == 20) {
										m_BicycleScript.Flip (true);
										// The bicycle child is turned -90° for the climb, and
										// LastMove later turns it to +90°.
										gameObject.transform.FindChild ("Bicycle").localRotation = Quaternion.Euler (new Vector3 (0, 0, -90));
								} else {
										transform.FollowPathToPoint ("Second", m_MoveToTreePosition.position, m_Speed * 1.5f).SetSmoothLookForward (true, 4 * m_Speed);

										transform.DOScale (0.4f, 6.0f / m_Speed).SetEase (Ease.Linear);
										stage = 3;
								}
						}
						break;
				case 3:
						ChekMove (m_MoveToTreePosition.position);
						if (count >= 20) {
								Invoke ("LastMove", 1);
								// Stage 5 stops FixedUpdate from invoking LastMove again while the
								// 1 s delay runs.
								stage = 5;
						}
						break;
				case 4:
						ChekMove (FinishPosition.position);
						if (count >= 20) {
								Invoke ("Init", Random.Range (0f, 3f));
								// Stage 5 again prevents repeated Init calls until Go sets stage
								// back to 1.
								stage = 5;
						}
						break;
				default:
						break;
				}
		}

		void ChangeOrder ()
		{
				m_BicycleScript.SetOrder (m_SortingOrder + 100);
		}

		void LastMove ()
		{
				m_BicycleScript.Flip (false);
				transform.DOScale (1.2f, 4f / m_Speed).SetEase (Ease.Linear);
				// The child is rotated to +90° and the root to 220° before the final, 3.5× faster
				// run to the finish.
				gameObject.transform.FindChild ("Bicycle").localRotation = Quaternion.Euler (new Vector3 (0, 0, 90));
				transform.rotation = Quaternion.Euler (Vector3.forward * 220);

				transform.FollowPathToPoint ("Second", FinishPosition.position, m_Speed * 3.5f).SetSmoothLookForward (true, 4 * m_Speed);
				stage = 4;
				// After 1.5 s, ChangeOrder lifts the sorting order by 100, drawing the bicycle in
				// front of the scenery for the rest of the run.
				Invoke ("ChangeOrder", 1.5f);
		}
}
