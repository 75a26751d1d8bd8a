/*
 * Rebuilds a high-jump gate for a given bar height. Setup moves the bar, puts each pole's top
 * joint just under the bar and its middle joint at half height, and stretches the pole colliders.
 * It also widens the render bounds of the bar and poles so the deformed meshes are not culled.
 */
using UnityEngine;

public class HighJumpGate : MonoBehaviour
{
    public Transform barTransform;
    public MeshFilter barMeshFilter;
    public Transform[] poleTopJoints;
    public Transform[] poleMiddleJoints;
    public BoxCollider[] poleBoxColliders;
    public SkinnedMeshRenderer[] poleSkinnedMeshRenderers;

    float offsetFix = .0133f;

    public void Setup(float height)
    {
        barTransform.localPosition = new Vector3(0, height, 0);
        Bounds b = barMeshFilter.mesh.bounds;
        // The bar gets a 10000-unit bounds box so moving it never leaves it outside the camera's
        // culling test.
        barMeshFilter.mesh.bounds = new Bounds(b.center, Vector3.one * 10000);

        for (int i = 0; i < poleTopJoints.Length; i++)
        {
            poleTopJoints[i].localPosition = new Vector3(0f, height - offsetFix, 0);
        }

        for (int i = 0; i < poleMiddleJoints.Length; i++)
        {
            poleMiddleJoints[i].localPosition = new Vector3(0f, height / 2f, 0);
        }

        for (int i = 0; i < poleBoxColliders.Length; i++)
        {
            poleBoxColliders[i].size = new Vector3(poleBoxColliders[i].size.x, height + 0.25f, poleBoxColliders[i].size.z);
            // The centre sits at half the height so the collider grows up from the pole base;
            // height 2 gives size 2.25 and centre 1.125.
            poleBoxColliders[i].center = new Vector3(0, poleBoxColliders[i].size.y / 2f, 0);
        }

        for (int i = 0; i < poleSkinnedMeshRenderers.Length; i++)
        {
            Bounds bounds = poleSkinnedMeshRenderers[i].localBounds;
            bounds.extents = new Vector3(bounds.extents.x, height / 2f + 0.2f, 3f);
            bounds.center = new Vector3(bounds.center.x, bounds.extents.y, bounds.center.z);
            poleSkinnedMeshRenderers[i].localBounds = bounds;
        }
    }
}
