/*
 * At Awake, picks one random entry from colors and applies it to the material of the renderers at
 * the listed indices. Those indices count over this object's renderers, including inactive
 * children.
 */
using UnityEngine;

public class RecolorMaterial : MonoBehaviour
{
    public Color[] colors;
    [Tooltip("Will change the colors from children at these positions in the hierarchy")]
    public int[] rendererChildrenIndices;

    public Color selectedColor 
    { 
        get; 
        private set; 
    }

    void Awake()
    {
        selectedColor = colors[UnityEngine.Random.Range(0, colors.Length)];
        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
        foreach (int rendererIndex in rendererChildrenIndices)
        {
            renderers[rendererIndex].material.color = selectedColor;
        }
    }
}
