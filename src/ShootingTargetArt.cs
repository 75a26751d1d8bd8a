/*
 * Lets target art swap its renderer's shared material, such as the gold variant.
 */
using UnityEngine;

public class ShootingTargetArt : MonoBehaviour {
    public Renderer targetRenderer;

    public void SetSharedMaterial(Material mat)
    {
        targetRenderer.sharedMaterial = mat;
    }
}
