/*
 * When this body collides with an object tagged Ground, checks whether
 * ArcadeController.Instance.self is active in the hierarchy.
 */
using UnityEngine;

namespace Arcade
{
	public class CollisionDetector :MonoBehaviour {

        public void OnCollisionEnter2D(Collision2D coll)
        {
            if (coll.gameObject.tag == "Ground" )
            {
                if (ArcadeController.Instance.self.activeInHierarchy)
                {
                }
                if (ArcadeController.Instance.self.activeInHierarchy)
                {
                }
            }
        }
    }
}
