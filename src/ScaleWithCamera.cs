/*
 * Scales with the main camera's orthographic size, after Update changes each frame.
 */
using UnityEngine;

public class ScaleWithCamera : MonoBehaviour
{
    public float scale = 0.4f;

    void LateUpdate()
    {
        transform.localScale = Vector3.one * scale * Camera.main.orthographicSize;
    }
}
