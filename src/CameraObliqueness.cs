/*
 * Skews several cameras by copying the main camera's projection matrix and setting its horizontal
 * and vertical obliqueness terms, then shifts each camera away from its starting local position.
 * Start records those positions before the first call. When runInUpdate is set, the same values
 * are applied again every frame, so obliquenessValues can be tuned while running.
 */
using UnityEngine;

public class CameraObliqueness : MonoBehaviour {
    public bool runInUpdate = false;
    public Vector2 obliquenessOffsetValues = new Vector2(7.30f, 10);
    public Vector2 obliquenessValues;
    public Camera[] cameras;
    private Vector3[] startPositions;
    // Use this for initialization
    void Start() {
         // Start positions are captured once, so repeated calls offset from the original place and
         // do not add up.
         startPositions = new Vector3[cameras.Length];
        for (int i = 0; i < cameras.Length; i++)
        {
            startPositions[i] = cameras[i].transform.localPosition;
        }
        SetObliqueness(obliquenessValues.x, obliquenessValues.y);
    }

    void Update() {
        if (runInUpdate) {
            SetObliqueness (obliquenessValues.x, obliquenessValues.y);
        }
    }

    void SetObliqueness(float horizObl, float vertObl) {
        for (int i = 0; i < cameras.Length; i++)
        {
            Matrix4x4 obliqueView = Camera.main.projectionMatrix;
            // Entries [0,2] and [1,2] shift the projection sideways and up in proportion to depth,
            // which makes the frustum oblique.
            obliqueView[0,2] = horizObl;
            obliqueView[1,2] = vertObl;
            cameras[i].projectionMatrix = obliqueView;


            // The shift scales with world z: z=-14.6 with a divisor of 7.3 gives offsetX=-2, so a
            // horizObl of 0.5 moves the camera by -1 on local x.
            float offsetX = cameras[i].transform.position.z / obliquenessOffsetValues.x;
            float offsetY = cameras[i].transform.position.z / obliquenessOffsetValues.y;

            cameras[i].transform.localPosition = startPositions[i] + new Vector3(horizObl * offsetX, vertObl * offsetY,0);
        }
    }
}
