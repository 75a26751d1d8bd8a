/*
 * Each time the object is enabled, it shows the shadow object and restarts a coroutine. The
 * coroutine scales the shadow uniformly by scaleCurve times shadowScale over duration seconds,
 * then hides it. An UpdateShadowMaterial component is added to the shadow whenever it has none.
 */
using UnityEngine;

public class EffectShadow : MonoBehaviour {
    public Transform shadowObject;
    public AnimationCurve scaleCurve;
    public float duration = 1.0f;
    public float shadowScale = 1.0f;

    private void OnEnable() {
        if (shadowObject != null && shadowObject.GetComponent<UpdateShadowMaterial>() == null) {
            shadowObject.gameObject.AddComponent<UpdateShadowMaterial>();
        }

        if (shadowObject != null) {
            shadowObject.gameObject.SetActive(true);
            // The coroutine was started by name, so it must be stopped by that same name. Stopping
            // it first keeps two copies from running.
            StopCoroutine("MoveCoroutine");
            StartCoroutine("MoveCoroutine");
        }
    }

    private System.Collections.IEnumerator MoveCoroutine() {
        float t = 0.0f;
        while(t <= 1.0f) {
            t += Time.deltaTime / duration;
            shadowObject.transform.localScale = new Vector3(scaleCurve.Evaluate(t) * shadowScale , scaleCurve.Evaluate(t) * shadowScale, scaleCurve.Evaluate(t) * shadowScale);
            yield return null;
        }
        shadowObject.gameObject.SetActive(false);
        yield break;
    }
}
