/*
 * Turns a cube sized by its transform scale into sized child parts. Start shows the real cube
 * instead of the reference one, resets the scale to one, and moves that scale into the shadow, the
 * mesh bounds, the box collider and the corner joints.
 */
using UnityEngine;

public class BlockCubeVisuals : MonoBehaviour
{
    public GameObject refCube, realCube;
    public Transform stencilShadow;

    public SkinnedMeshRenderer boxSkinnedMeshRenderer;

    public Transform[] cornerJoints;

    void Start()
    {
        refCube.SetActive(false);
        realCube.SetActive(true);

        Vector3 lScale = transform.localScale;

        this.transform.localScale = Vector3.one;

        float height = this.transform.position.y;

        stencilShadow.localScale = new Vector3(lScale.x, height, lScale.z);
        // The shadow is as tall as the cube's world y, and its top sits 0.01 below the cube's
        // bottom face. For example, y 3 and scale.y 1 give local y -2.01, with the top at -0.51.
        stencilShadow.localPosition = new Vector3(0, -(height / 2) - lScale.y / 2 - 0.01f, 0f);


        Bounds b = boxSkinnedMeshRenderer.bounds;
        b.extents = new Vector3(lScale.z / 2, lScale.y / 2, lScale.x / 2);
        b.center = Vector3.zero;
        boxSkinnedMeshRenderer.localBounds = b;

        BoxCollider c = GetComponent<BoxCollider>();
        c.size = lScale;

        cornerJoints[0].localPosition = new Vector3(0, 0.5f * lScale.y, -0.5f * lScale.x);
        cornerJoints[1].localPosition = new Vector3(0, 0.5f * lScale.y, 0.5f * lScale.x);
        cornerJoints[2].localPosition = new Vector3(0, -0.5f * lScale.y, -0.5f * lScale.x);
        cornerJoints[3].localPosition = new Vector3(0, -0.5f * lScale.y, 0.5f * lScale.x);

        float stringScale = 1.5f;

        for (int i = 0; i < cornerJoints.Length; i++)
        {
            cornerJoints[i].localScale = new Vector3(lScale.z, stringScale, stringScale);
        }
    }
}
