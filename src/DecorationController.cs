/*
 * Scatters a decoration's bone transforms to random corners of a small square and can give the
 * object a random rotation. Reposition moves the object and then runs the same randomising.
 */
using UnityEngine;
using DG.Tweening;

public class DecorationController : MonoBehaviour {

    public bool rotate;
    public Transform SeflTransform;
    public Transform[] bones;
    private float bound = 0.8f;
    private Vector3 tmpv3 = new Vector3();


    public void Init()
    {
        foreach (Transform t in bones)
        {
            // Random.Range(0, 6) returns 0 to 5, so values 3–5 pick -bound and 0–2 pick +bound, an
            // even split.
            tmpv3.x = Random.Range(0, 6) > 2 ? -bound : bound;
            tmpv3.y = Random.Range(0, 6) > 2 ? -bound : bound;
            tmpv3.z = 0;

            t.localPosition = tmpv3;
        }

        if(rotate)
            transform.DORotate(Vector3.forward * Random.Range(-180, 180), 0);
    }

    public void Reposition(Vector3 newPos)
    {
        transform.position = newPos;
        Init();
    }
}
