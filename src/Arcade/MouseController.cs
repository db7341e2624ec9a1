/*
 * On mouse down, passes the pointer's world-space x coordinate to ArcadeController.Instance.
 */
using UnityEngine;
namespace Arcade
{
	public class MouseController :MonoBehaviour {

		void OnMouseDown()
		{
            ArcadeController.Instance.PeppaJump(Camera.main.ScreenToWorldPoint(Input.mousePosition).x);
		}
	}
}
