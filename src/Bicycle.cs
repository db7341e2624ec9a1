using UnityEngine;
using DG.Tweening;

/// <summary>
/// A garage stand bicycle: its puzzle parts are the children of "parts", hidden until won.
/// </summary>
public class Bicycle : MonoBehaviour
{
	int m_Order;

	public void SetPart(int index)
	{
		transform.FindChild("parts").GetChild(index).gameObject.SetActive(true);
	}

	/// <summary>
	/// Tweens to scale and local y; renderers keep their order relative to each other.
	/// </summary>
	public void Change(float scale, float y, float duration, int order)
	{
		transform.DOScale(scale, duration);
		transform.DOLocalMoveY(y, duration);
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
		{
			renderer.sortingOrder += order - m_Order;
		}
		m_Order = order;
	}
}
