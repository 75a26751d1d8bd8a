/*
 * Animates the event splash. Show sets the name and instruction text and spawns an emblem, then
 * flies the emblem holder in from below at four times scale. The holder spins from 1000 to -180
 * degrees about Y, while the name slides in from the right and, on completion, flips the
 * qualification panel upright. A tap indicator appears after five seconds. Hide rotates and lifts
 * the splash away and then deactivates it, and disabling cancels the tweens on the splash object.
 */
using UnityEngine;

public class EventSplashPresentation : MonoBehaviour
{
	public Transform emblemHolder;
	public EventEmblem emblemPrefab;
	public GameObject emblemDownRotation;
	public TMPro.TextMeshPro nameDisplay;
	public GameObject nameHolder;

	public GameObject qualificationDisplay;
	public TMPro.TextMeshPro qualificationText;

	public GameObject tapIndicator;

	public void Show(string name, GameController.EventName eventName)
	{
		nameDisplay.text = name;
		ShowCurrentEventIcon (eventName);

		// Set instruction text
		qualificationText.text = string.Format ("- {0} -", EventController.instance.eventRules.instruction);

		// Save data
		Vector3 emblemHolderPos = emblemHolder.localPosition;
		// The current placement is captured before the reset, so the tweens bring the holder back
		// to the layout set on the object.
		Vector3 emblemHolderScale = emblemHolder.localScale;

		// Reset
		emblemHolder.localPosition = new Vector3 (0, -20, 0);
		emblemHolder.localScale = Vector3.one * 4f;
		qualificationDisplay.transform.localEulerAngles = Vector3.right * -90f;

		// Animate
		float duration = 1.5f;
		LeanTween.moveLocalY (emblemHolder.gameObject, emblemHolderPos.y, duration).setEaseOutCubic ();
		LeanTween.moveLocalX (emblemHolder.gameObject, emblemHolderPos.x, duration).setEaseOutBack ().setOvershoot (2f);
		LeanTween.scale (emblemHolder.gameObject, emblemHolderScale, duration);

		// A value tween drives UpdateRotation so that only the Y Euler angle changes, leaving X
		// and Z as they are.
		LeanTween.value (emblemHolder.gameObject, UpdateRotation, 1000f, -180f, duration);
		LeanTween.rotateLocal (emblemDownRotation, Vector3.zero, duration);

		emblemHolderPos = nameHolder.transform.localPosition;
		nameHolder.transform.localPosition += Vector3.right * 30f;
		// The name starts 30 units to the right and moves back over the last two thirds of 1.5 s,
		// which is 1.0 s after a 0.5 s delay.
		LeanTween.moveLocalX (nameHolder, emblemHolderPos.x, duration * 0.67f).setEaseInCubic ().setDelay(duration * 0.33f).setOnComplete(ShowQualification);

		// A 0-to-1 value tween serves as a five-second timer; Hide cancels it on tapIndicator if
		// it is still running.
		LeanTween.value (tapIndicator, 0, 1, 5).setOnComplete (delegate {
			tapIndicator.SetActive(true);
		});
	}

	void ShowQualification()
	{
		LeanTween.rotateLocal (qualificationDisplay, Vector3.zero, 2.5f).setEaseOutElastic ();
	}

	public void Hide()
	{
		if(!gameObject.activeSelf)
		{
			return;
		}
		LeanTween.cancel (tapIndicator);
		tapIndicator.SetActive(false);
		// Both tweens call Deactivate when they finish, so it runs twice.
		LeanTween.rotateLocal (gameObject, new Vector3(90f, 0, 0), 0.4f).setEaseInOutExpo().setOnComplete(Deactivate);
		LeanTween.moveLocalY (gameObject, 6f, 0.4f).setEaseInOutExpo().setOnComplete(Deactivate);
	}

	void OnDisable()
	{
		LeanTween.cancel (gameObject);
	}

	void Deactivate()
	{
		gameObject.SetActive(false);
	}

	void UpdateRotation(float value)
	{
		Vector3 emblemHolderRot = emblemHolder.localEulerAngles;
		emblemHolderRot.y = value;
		emblemHolder.localEulerAngles = emblemHolderRot;
	}

	void ShowCurrentEventIcon(GameController.EventName eventName)
	{
		var eventEmb = Instantiate(emblemPrefab, emblemHolder);
		eventEmb.ShowCurrentEventIcon (eventName, true);
	}

}
