using UnityEngine;

/// <summary>
/// Gives this shadow renderer its own material with its strength (_AlphaFade) set from the scene light of LightGetter.
/// </summary>
public class UpdateShadowMaterial : MonoBehaviour
{
    void Start()
    {
        Renderer shadowRenderer = GetComponent<Renderer>();
        if (shadowRenderer == null || LightGetter.instance == null) return;
        Light sceneLight = LightGetter.instance.GetLight();
        if (sceneLight != null)
        {
            shadowRenderer.material.SetFloat("_AlphaFade", Mathf.Clamp01(sceneLight.intensity));
        }
    }
}
