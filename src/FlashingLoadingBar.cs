/*
 * Extends the loading bar so that each Set briefly tints it toward flashColor and eases back to
 * the gradient colour over flashTime. SetWithoutFlash updates the bar without any tint.
 */
using UnityEngine;

public class FlashingLoadingBar : LoadingBar 
{
    public float flashTime = 0.2f;
    float flashTimer = 0;
    public Color flashColor;

    float currentValue;

    public void SetWithoutFlash(float normalizedCompletionValue){
        base.Set (normalizedCompletionValue);
    }
    public override void Set (float normalizedCompletionValue){
        base.Set (normalizedCompletionValue);
        currentValue = Mathf.Clamp01(normalizedCompletionValue);
        // Cancelling first restarts the flash, so tweens do not stack on the same object.
        LeanTween.cancel (this.gameObject);
        LeanTween.value (this.gameObject, UpdateColor, 1, 0, flashTime).setEaseOutCubic ();
    }

    void UpdateColor(float lerp){
        // lerp runs from 1 to 0, so the flash starts at full flashColor and fades back to the
        // gradient colour.
        loadningBarRenderer.material.color = Color.Lerp (loadningGradient.Evaluate (currentValue), flashColor, lerp);
    }
}
