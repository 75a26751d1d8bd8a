/*
 * Switches all renderers under a given object, plus this object's own renderer if it has one, to
 * one locked material and back again. The first SetLockState call collects those renderers and
 * records each one's material at that moment. Later calls reuse that list, so the object passed on
 * later calls has no effect while the list is non-empty.
 */
using UnityEngine;

public class SetLockVisuals : MonoBehaviour {
    public Material lockedMaterial;

    private Renderer[] renderersArray;
    private Material[] originalMaterials;

    /// <summary>
    /// Child renderers keep their GetComponentsInChildren order. This component's renderer, when
    /// present, takes the extra last slot. originalMaterials uses the same indexes, so unlocking
    /// restores each renderer by position.
    /// </summary>
    private void Setup(GameObject objectInstance) {
        var ownRenderer = GetComponent<Renderer>();
        var objectRenderers = objectInstance.GetComponentsInChildren<Renderer>();
        renderersArray = new Renderer[objectRenderers.Length];

        if (ownRenderer != null) {
            renderersArray = new Renderer[objectRenderers.Length + 1];

            for (int i = 0; i < renderersArray.Length; i++) {
                if (i < renderersArray.Length - 1) {
                    renderersArray[i] = objectRenderers[i].gameObject.GetComponent<Renderer>();
                }
                else {
                    renderersArray[i] = ownRenderer;
                }
            }
        }
        else {
            for (int i = 0; i < renderersArray.Length; i++) {
                renderersArray[i] = objectRenderers[i].gameObject.GetComponent<Renderer>();
            }
        }

        originalMaterials = new Material[renderersArray.Length];

        for (int i = 0; i < originalMaterials.Length; i++) {
            originalMaterials[i] = renderersArray[i].material;
        }
    }

    public void SetLockState(GameObject objectInstance ,bool locked) {
        // An empty list also counts as not set up, so an object with no renderers runs Setup again
        // on every call.
        if (renderersArray == null || renderersArray.Length == 0) {
            Setup(objectInstance);
        }

        for (int i = 0; i < renderersArray.Length; i++) {
            if (locked) {
                renderersArray[i].material = lockedMaterial;
            }
            else {
                // Index i lines up with renderersArray because both arrays were filled in the same
                // Setup pass.
                renderersArray[i].material = originalMaterials[i];
            }
        }
    }
}
