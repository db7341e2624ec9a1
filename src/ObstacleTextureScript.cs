/*
 * At startup, copies a trimmed rectangle of m_MainTexture into a new texture and shows it as the
 * sprite of this object's SpriteRenderer, pivoted at m_Pivot.
 */
using UnityEngine;

public class ObstacleTextureScript : MonoBehaviour 
{
	public Texture2D m_MainTexture;

	public int m_Width = 200;
	public int m_Height = 200;

	public int m_Left;
	public int m_Right;
	public int m_Bottom;
	public int m_Top;

	public Vector2 m_Pivot;

	private SpriteRenderer m_SpriteRenderer;

	void Start () 
	{
		if (m_SpriteRenderer == null)
		{
			m_SpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		}

		// The new size is the m_Width by m_Height area minus the trims on each side. For example,
		// a width of 200 with m_Left 10 and m_Right 20 gives 170 columns, copied starting at
		// column 10.
		Texture2D adaptTexture = new Texture2D(m_Width - m_Left - m_Right, m_Height - m_Bottom - m_Top);
		adaptTexture.SetPixels(m_MainTexture.GetPixels(m_Left,m_Bottom,adaptTexture.width,adaptTexture.height));
		adaptTexture.Apply();

		Debug.Log (adaptTexture.width + "  ||  " + adaptTexture.height);

		m_SpriteRenderer.sprite = Sprite.Create (adaptTexture, new Rect (0,0,adaptTexture.width,adaptTexture.height),m_Pivot);

	}

}
