/*
 * Shows progress by sliding the bar texture's horizontal offset, tinting the bar from a gradient,
 * and moving an optional end-line marker across the bar's width. A yellow gizmo draws that span in
 * the editor.
 */
using UnityEngine;

public class LoadingBar : MonoBehaviour {

    public float loadingBarWidth = 1;
	public Renderer loadningBarRenderer;

	public Transform endLineTransform;
	public Gradient loadningGradient;

    public float offsetX;
    public virtual void Set (float normalizedCompletionValue){
		/*Loadningsbar*/
		normalizedCompletionValue = Mathf.Clamp01(normalizedCompletionValue);
        // The offset runs from 0.5 when empty to -0.5 when full; a completion of 0.25 gives 0.25.
        loadningBarRenderer.material.SetTextureOffset("_MainTex", new Vector2(Mathf.Lerp(0.5f, -0.5f, normalizedCompletionValue), 0));
        loadningBarRenderer.material.color = loadningGradient.Evaluate(normalizedCompletionValue);

		/*Endline*/
		if (endLineTransform != null) {
            // The marker's x runs from loadingBarWidth - offsetX at 0 to -loadingBarWidth -
            // offsetX at 1, and its y and z are kept. With width 1 and offsetX 0, half completion
            // puts it at x=0.
            endLineTransform.localPosition = Vector3.Lerp(new Vector3(loadingBarWidth - offsetX, endLineTransform.localPosition.y, endLineTransform.localPosition.z),new Vector3(( - loadingBarWidth - offsetX), endLineTransform.localPosition.y, endLineTransform.localPosition.z),normalizedCompletionValue);
		}
	}
    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        // The line spans ±loadingBarWidth along the object's right axis, shifted by offsetX on
        // world x and by -0.15 on world z.
        Gizmos.DrawLine(transform.position + transform.right * loadingBarWidth + new Vector3(offsetX,0f,-0.15f), transform.position - transform.right * loadingBarWidth + new Vector3(offsetX, 0f, -0.15f));
    }
}
