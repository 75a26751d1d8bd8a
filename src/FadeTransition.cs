/*
 * Fades a full-screen plane in or out over 0.3 s with LeanTween. Each call first cancels any
 * running tween on the plane, so calls cannot overlap.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeTransition : SingletonMonoBehaviour<FadeTransition> {

    public RectTransform fadePlane;
    public bool autoFadeIn = true;

    void Start () {
        if (autoFadeIn)
        {
        FadeIn();
        } else {
            fadePlane.gameObject.SetActive(false);
        }
    }

    public void FadeOut(System.Action onComplete = null) {
        fadePlane.gameObject.SetActive(true);
        LeanTween.cancel(fadePlane);
        // Unscaled time keeps the fade running while the game is paused.
        LeanTween.alpha(fadePlane,1f,.3f).setOnComplete(onComplete).setIgnoreTimeScale(true);
    }

    public void FadeIn(System.Action onComplete = null) {
        fadePlane.gameObject.SetActive(true);
        LeanTween.cancel(fadePlane);
        // Forces the plane opaque first, so the fade always starts from full cover.
        Image im = fadePlane.GetComponent<Image>();
        Color c = im.color;
        c.a = 1;
        im.color = c;
        LeanTween.alpha(fadePlane,0f,.3f).setOnComplete(() => {
            if (onComplete != null) {
                onComplete();
            }
            // Runs after the caller's callback and switches the plane off.
            OnFadeOver();
        }).setDelay(0.05f);
        
    }

    void OnFadeOver() {
        fadePlane.gameObject.SetActive(false);
    }
    
}
