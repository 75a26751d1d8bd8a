/*
 * Medal pickup that acts once, when an Athlete enters the trigger while the event is ongoing. It
 * tells the event rules, plays particles and audio, pauses time briefly, shrinks both the silver
 * and gold models, and swaps the sparkle effect for the grab particles. TurnToGold, which is
 * ignored after pickup, grows the gold model from zero to the size captured at Start.
 */
using UnityEngine;

public class CollectibleMedal : MonoBehaviour
{
	public bool picked { get; private set; }

	public GameObject silver, gold;

	public ParticleSystem sparclePS;
	public ParticleSystem[] grabPS;

	private Vector3 normalSize;

	private Collider col;

	private void Start()
	{
		normalSize = gold.transform.localScale;

		col = GetComponent<Collider>();
	}

	private void OnTriggerEnter(Collider other)
	{
		// picked makes the pickup run only once, even if more trigger events arrive.
		if (picked)
			return;

		if (!SingletonMonoBehaviour<EventController>.instance.eventRules.IsOngoing())
			return;

		var ath = other.GetComponent<Athlete>();
		if(ath)
		{
			picked = true;

			// Tell the event rules a medal was collected
			SingletonMonoBehaviour<EventController>.instance.eventRules.SendMessage("OnCollectedMedal");

			// Create FX
			SingletonMonoBehaviour<ParticlesManager>.instance.PlayAtPosition("FlipScore", transform.position);
			// Play audio
			SingletonMonoBehaviour<AudioHub>.instance.Play("CollectMedal", 0f);

			// PAUSE TIME
			SingletonMonoBehaviour<EventController>.instance.PauseTime(0.1f, 1f);

			// Disable Collider
			col.enabled = false;

			// Scale down medal
			LeanTween.cancel(silver);
			LeanTween.scale(silver, Vector3.zero, 1f).setEase(LeanTweenType.easeOutExpo);
			LeanTween.cancel(gold);
			LeanTween.scale(gold, Vector3.zero, 1f).setEase(LeanTweenType.easeOutExpo);

			sparclePS.Stop();

			foreach (var item in grabPS)
			{
				item.Play();
			}
		}
	}

	public void TurnToGold()
	{
		if (picked)
			return;

		gold.SetActive(true);

		LeanTween.cancel(silver);
		LeanTween.scale(silver, Vector3.zero, 1f).setEase(LeanTweenType.easeOutExpo);
		LeanTween.cancel(gold);
		// The gold model is reset to zero first, so the elastic tween always grows from nothing up
		// to normalSize.
		gold.transform.localScale = Vector3.zero;
		LeanTween.scale(gold, normalSize, 1f).setEase(LeanTweenType.easeOutElastic);
	}
}
