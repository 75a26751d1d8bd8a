/*
 * Pops a text in by scaling it from zero along appearCurve over appearTime and holds it for
 * idleTime. It then shrinks the text linearly to zero over endFadeTime. Activate resets the timer
 * and the scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class AppearTextEffect : MonoBehaviour {
	public AnimationCurve appearCurve;
	public Text text;

	private float timer;

	public float appearTime = 0.670f;
	public float idleTime = 1.33f;
	public float endFadeTime = 0.15f;

	public void Activate(string t) {
		gameObject.SetActive(true);
		transform.localScale = Vector3.zero;
		timer = 0.0f;
		text.text = t;
	}
	
	//This is called instead of coroutine for better performance
	void Update () {
		timer += Time.deltaTime;
		float totalDuration = appearTime + idleTime;
		if(timer > (totalDuration)) {
			// After the fade, Clamp01 keeps the scale at zero while the object stays active.
			transform.localScale = Mathf.Clamp01((endFadeTime - (timer - totalDuration)) / endFadeTime) * Vector3.one;
		} else {
			transform.localScale = Vector3.one * appearCurve.Evaluate(timer / appearTime);
		}
	}
}
