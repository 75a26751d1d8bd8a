/*
 * Gives a UI element press feedback. Pressing grows it to hoverScale in 0.05 seconds, and
 * releasing eases it back to normal size in 0.1 seconds. Each change cancels the element's running
 * tweens, so the two never compete.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class UIButtonAnimator : EventTrigger {
    public float hoverScale = 1.2F;

    public override void OnPointerUp(PointerEventData data) {
        ShrinkBack();
    }

    public override void OnPointerDown(PointerEventData data) {
        LeanTween.cancel(gameObject);
        LeanTween.scale(gameObject, Vector3.one * hoverScale, 0.05f);
    }

    private void ShrinkBack() {
        LeanTween.cancel(gameObject);
        LeanTween.scale(gameObject, Vector3.one, 0.1f).setEaseOutSine();
    }
}
