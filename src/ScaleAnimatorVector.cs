/*
 * Oscillates local scale between one and one plus squashedScaleOffset, with the sine remapped from
 * -1..1 to 0..1.
 */
using UnityEngine;

public class ScaleAnimatorVector : MonoBehaviour
{
    public Vector3 squashedScaleOffset;
    public float speed;
    Transform trans;

    void Start()
    {
        trans = transform;
    }

    void Update()
    {
        trans.localScale = Vector3.one + squashedScaleOffset * (Mathf.Sin(Time.time * speed) * 0.5f + 0.5f);
    }
}
