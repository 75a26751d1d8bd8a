/*
 * Scrolls two offset float properties on this renderer's own material by speed per second, letting
 * the offset grow without wrapping.
 */
using UnityEngine;

public class UVAnimator : MonoBehaviour
{
    public Vector2 speed;
    Material mat;
    Vector2 offset;

    void Start()
    {
        mat = GetComponent<Renderer>().material;
    }

    void Update()
    {
        offset += speed * Time.deltaTime;
        mat.SetFloat("_Offset_X", offset.x);
        mat.SetFloat("_Offset_Y", offset.y);
    }
}
