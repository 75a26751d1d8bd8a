/*
 * Each frame, places this object over a point two units below the first athlete along its up axis.
 * It takes that point's viewport position, centres it on zero and scales it by 444.
 */
using UnityEngine;

public class Crosshair : MonoBehaviour
{

    Transform athlete;
    Camera cam;
    Vector3 targetPoint;

    // Use this for initialization
    void Start()
    {
        athlete = SingletonMonoBehaviour<EventController>.instance.athletes[0].transform;
        cam = Camera.main;
    }

    // Update is called once per frame
    void Update()
    {
        //get runner posiiotn
        targetPoint = athlete.position;
        targetPoint -= athlete.up * (2f);

        transform.localPosition = targetPoint;


        Vector3 x = cam.WorldToViewportPoint(targetPoint);
        x -= Vector3.one * 0.5f;
        x.z = 0f;


        // E.g. viewport (0.75, 0.5) becomes (0.25, 0, 0), then (111, 0, 0).
        transform.localPosition = x * 444;

    }

    void OnDrawGizmos()
    {
        Gizmos.DrawSphere(targetPoint, 0.3f);
    }
}
