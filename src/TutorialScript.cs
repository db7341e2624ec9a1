using UnityEngine;

/// <summary>
/// The pointing finger: a child sprite with an Animator, shown at a position or hidden.
/// </summary>
public class TutorialScript : MonoBehaviour
{
	public static TutorialScript Instance;

	public SpriteRenderer m_Finger;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// A null position hides the finger; otherwise it moves there, sorts at order and plays the
	/// named Animator state.
	/// </summary>
	public void Init(Vector3? position, int order, string animation)
	{
		m_Finger.gameObject.SetActive(position != null);
		if (position != null)
		{
			m_Finger.transform.position = position.Value;
			m_Finger.sortingOrder = order;
			m_Finger.GetComponent<Animator>().Play(animation);
		}
	}
}
