/*
 * Shows a medal by setting the renderer's colour and the mesh filter's mesh for the given value.
 */
using UnityEngine;

public class MedalNotification : ButtonNotification
{
    [Header("Medal")]
    public Renderer medalRenderer;
    private MeshFilter medalMeshFilter;
    public Mesh goldMesh, silverMesh, bronzeMesh;
    public Color goldColor, silverColor, bronzeColor;

    public void SetMedal(int medalValue)
    {
        Color c = bronzeColor;
        Mesh m = bronzeMesh;
        // 3 selects gold, 2 selects silver and any other value selects bronze; the MeshFilter is
        // looked up on first use and then cached.
        if (medalValue == 3) { c = goldColor; m = goldMesh; }
        else if(medalValue == 2){ c = silverColor; m = silverMesh; }
        medalRenderer.material.color = c;
        if(medalMeshFilter == null)
        {
            medalMeshFilter = medalRenderer.transform.GetComponent<MeshFilter>();
        }
        medalMeshFilter.mesh = m;
    }
}
