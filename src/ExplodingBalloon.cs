/*
 * A floating balloon with a randomly chosen colour that bobs and sways. PopBalloon hides it and
 * plays pop particles tinted to its colour, plus confetti, sparks and the athlete's hit smoke. The
 * object is destroyed three seconds later.
 */
using UnityEngine;
using System.Collections;

public class ExplodingBalloon : MonoBehaviour
{
	public Transform balloon;
	public Renderer balloonRenderer;
	public Transform balloonString;
	public ParticleSystem popPS;
	public ParticleSystem confettiPS;
	public ParticleSystem sparksPS;

	public Color[] colors;
	private Color balloonColor;

	private float t;

	private Quaternion startRot;

	private Collider col;

	private void Start()
	{
		col = GetComponent<Collider>();

		// Each balloon gets a random phase, so balloons next to each other don't bob in step.
		t = Random.Range(0f, 10f);
		startRot = balloon.localRotation;

		balloonColor = colors[Random.Range(0, colors.Length)];
		balloonRenderer.material.color = balloonColor;
	}

	private void Update()
	{
		t += Time.deltaTime;

		balloon.localPosition = new Vector3(0f, 0.3f * Mathf.Sin(t), 0f);
		balloon.localRotation = (Quaternion.Euler(new Vector3(0f, 0f, 10f * Mathf.Sin(t * 2f)))) * startRot;
		// The string is held at the starting rotation in world space, so it does not sway along
		// with the balloon.
		balloonString.rotation = startRot;
	}

	public void PopBalloon(Athlete athlete)
	{
		col.enabled = false;

		balloon.gameObject.SetActive(false);

		athlete.hitSmokeParticles.Play();

		var main = popPS.main;
		main.startColor = balloonColor;
		popPS.Play();
		confettiPS.Play();
		sparksPS.Play();

		SingletonMonoBehaviour<AudioHub>.instance.Play("balloon", 0f);

		StartCoroutine(DestroyRoutine());
	}

	private IEnumerator DestroyRoutine()
	{
		yield return new WaitForSeconds(3f);

		Destroy(gameObject);
	}
}
