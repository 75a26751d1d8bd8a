/*
 * Keeps a value clamped to 0..1 and shows it as the x scale of meterFront. Add, Subtract and Set
 * each clamp and re-render, so Add(0.5) at 0.8 gives 1.
 */
using UnityEngine;

public class Meter : MonoBehaviour {

    public RectTransform meterFront;

    public float value { get; private set; }

    /// <summary>
    /// The value starts at 0, so the bar is empty until the first change.
    /// </summary>
    void Start() {
        Render();
    }

    public void Subtract(float amount) {
        value -= amount;
        value = Mathf.Clamp01(value);
        Render();
    }
    public void Add(float amount) {
        value += amount;
        value = Mathf.Clamp01(value);
        Render();
    }
    public void Set(float amount) {
        value = amount;
        value = Mathf.Clamp01(value);
        Render();
    }

    void Render() {
        var scale = meterFront.localScale;
        scale.x = value;
        meterFront.localScale = scale;
    }
}
