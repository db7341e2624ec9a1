using UnityEngine;

/// <summary>
/// Places its transform m_Offset world units in from the left or right screen edge.
/// </summary>
public class Alignment : MonoBehaviour
{
	public bool isLeft;
	public float m_Offset;

	public void SetAlignment()
	{
		Vector3 position = transform.position;
		position.x = isLeft ? GetScreen.left + m_Offset : GetScreen.right - m_Offset;
		transform.position = position;
	}
}
