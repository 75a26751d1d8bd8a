/*
 * At Start, sets each listed float property on the renderer's own material instance, falling back
 * to this object's renderer when none is assigned.
 */
using UnityEngine;

public class ShaderPropInstancer : MonoBehaviour
{
    [System.Serializable]
    public class FloatProp
    {
        public string key;
        public float value;
    }

    public Renderer materialRenderer;
    Material mat;
    public FloatProp[] floats;

    // Use this for initialization
    void Start()
    {
        if (!materialRenderer)
            materialRenderer = GetComponent<Renderer>();
        // Renderer.material gives this renderer its own material instance, so other users of the
        // shared material are unaffected.
        mat = materialRenderer.material;
        foreach (FloatProp floatProp in floats)
        {
            mat.SetFloat(floatProp.key, floatProp.value);
        }

    }
}
