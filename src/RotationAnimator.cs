/*
 * Rotates the object each frame by speed degrees per second on each axis.
 */
using UnityEngine;

public class RotationAnimator : MonoBehaviour
{
    public Vector3 speed;
    Transform trans;

    void Start()
    {
        trans = transform;
    }

    void Update()
    {
        trans.Rotate(Time.deltaTime * speed);
    }
}
