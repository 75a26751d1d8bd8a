/*
 * Makes each crowd member look different when it starts. It applies one random scale to both the
 * body and hand parents, keeps one random child of each parent active, and shifts the UVs of every
 * child mesh to one of the colour bands in a shared texture. Waving is driven from outside through
 * UpdateWaveUnison, which sets the two local rotations directly.
 */
using UnityEngine;

public class CrowdCharacter: MonoBehaviour
{
    public Transform characterRotationTrans;
    public Transform handsRotationTrans;
    [System.NonSerialized]
    public int waveIndex;

    // Randomize other parts
    public Transform bodyVariationParent;
    public Transform handVariationParent;

    // Randomize texture
    private int textureSize = 32; // Global value. Needs to be the same at 'characterImgColors.png'
    private int characterColors = 10; // Global value. Needs to be the same at 'characterImgColors.png'

    private void Start()
    {
        // Randomize scale
        var randomScale = Random.Range(0.9f, 1.1f);
        bodyVariationParent.localScale = Vector3.one * randomScale;
        handVariationParent.localScale = Vector3.one * randomScale;

        // Randomize texture
        var uvYsize = 1f/textureSize;
        // The integer overload excludes the maximum, so the index runs from 0 to 9; the offset is
        // passed in the x component.
        var offsetIndex = Random.Range(0, characterColors);
        var yOffset = uvYsize * offsetIndex;
        OffsetUvsAndRandomizeParts(new Vector2( yOffset, 0 ));
    }

    public void UpdateWaveUnison(Quaternion characterRotation, Quaternion handsRotation)
    {
        characterRotationTrans.localRotation = characterRotation;
        handsRotationTrans.localRotation = handsRotation;
    }

    private void OffsetUvsAndRandomizeParts(Vector2 uvOffset)
    {
        // The upper bound is excluded, so each pick is a valid child index; with no children the
        // loops below do not run.
        int bodyVariationChildIndex = Random.Range(0, bodyVariationParent.childCount);
        int handVariationChildIndex = Random.Range(0, handVariationParent.childCount);

        // Add all meshFilters
        MeshFilter[] meshFilters = new MeshFilter[bodyVariationParent.childCount + handVariationParent.childCount];
        for (int i = 0; i < bodyVariationParent.childCount; i++)
        {
            meshFilters[i] = bodyVariationParent.GetChild(i).GetComponent<MeshFilter>();
            // Unchosen variants are deactivated but still get the UV offset below.
            if(i != bodyVariationChildIndex ) meshFilters[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < handVariationParent.childCount; i++)
        {
            meshFilters[i + bodyVariationParent.childCount] = handVariationParent.GetChild(i).GetComponent<MeshFilter>();
            if(i != handVariationChildIndex ) meshFilters[i + bodyVariationParent.childCount].gameObject.SetActive(false);
        }

        // OffsetUvs
        for (int j = 0; j < meshFilters.Length; j++)
        {
            // Reading MeshFilter.mesh gives this renderer its own mesh instance, so the offset
            // changes only this character and not the shared mesh.
            Mesh mesh = meshFilters[j].mesh;

            Vector3[] vertices = mesh.vertices;
            Vector2[] uvs = new Vector2[vertices.Length];
            uvs = mesh.uv;
            for (int i = 0; i < uvs.Length; i++)
            {
                // For example, UV (0.2, 0.5) with an offset of (0.0625, 0) becomes (0.2625, 0.5).
                uvs[i] = new Vector2(uvs[i].x + uvOffset.x, uvs[i].y + uvOffset.y);
            }
            meshFilters[j].mesh.uv = uvs;
        }
    }
}
