/*
 * Plays a scripted intro. The first athlete is moved back, the camera pans out, gun shots push the
 * athlete forward, slow motion covers a forced landing at endX, and the intro camera takes over.
 * Begin saves the athlete and rule settings it overrides, hides course objects left of x = 1 and
 * starts JumpRoutine. Stop restores every saved setting, cancels coroutines and tweens, and
 * unhides the objects. LateUpdate aims the camera group at camFocus, and FixedUpdate pins the
 * athlete at endX once reached. Both depend on fields set in Begin. Stop does nothing until
 * JumpRoutine has enabled the component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IntroTutorial : MonoBehaviour {

	enum CamMode {none, followinx}
	Transform camerasGroup;
	Athlete athlete;
	CamMode camMode;
	Vector3 camFocus;
	Vector3 initialCamFocus;
	float endX = -1.5f;
	bool landOnFeetSetting;
	EventRules.LandingPose landingPoseSetting;
	bool cantCorrectSetting;
	int layerBefore;
	bool hasReachedLandingSpot;

	/// <summary>
	/// Filled by HideObjects, then reactivated and emptied by ShowHiddenObjects.
	/// </summary>
	List<GameObject> hiddenObjects = new List<GameObject> ();

	public void Begin (Transform cameraGroup, float endX = -1.5f) {
		athlete = SingletonMonoBehaviour<EventController>.instance.athletes[0];
		landOnFeetSetting = athlete.dontLandOnFeet;
		athlete.dontLandOnFeet = false;
		landingPoseSetting = SingletonMonoBehaviour<EventController>.instance.eventRules.landingPose;
		SingletonMonoBehaviour<EventController>.instance.eventRules.landingPose = EventRules.LandingPose.Nice;
		cantCorrectSetting = athlete.cantCorrect;
		athlete.cantCorrect = false;
		layerBefore = athlete.gameObject.layer;
		athlete.gameObject.layer = LayerMask.NameToLayer ("IntroTutorialPlayer");
		this.endX = endX;
		camerasGroup = cameraGroup;
		
		athlete.LoadGun ("Handgun", 1);
		athlete.isInStartingPosition = false;
		athlete.crosshair.SetActive (false);
		athlete.athleteAnimator.SetIntroAnimation ();

		HideObjects ();
		// A missed landing needs a saved value above 10 and a one-in-five roll. It delays the
		// third shot.
		bool doMissLanding = Saving.GetValue<int>("a", 0) > 10 && Random.Range(0, 5) == 0;
		StartCoroutine (JumpRoutine (doMissLanding));
	}

	public void HideObjects () {
		Transform course = SingletonMonoBehaviour<EventController>.instance.course.transform;
		int childCount = course.childCount;
		for (int i = 0; i < childCount; i++) {
			Transform child = course.GetChild (i);
			// Only direct children of the course are checked, by world x.
			if (child.position.x < 1f) {
				hiddenObjects.Add (child.gameObject);
				child.gameObject.SetActive (false);
			}
		}
	}

	IEnumerator JumpRoutine (bool missLanding = false) {
		yield return new WaitForEndOfFrame ();

		// Moves the athlete by endX - 10 in x, which is -11.5 for the default endX.
		athlete.transform.position += Vector3.right * (-10f + endX);
		camerasGroup.position = athlete.centerJoint.position + new Vector3 (4f, 1f, -4f);
		initialCamFocus = camFocus = athlete.centerJoint.position - Vector3.up * 0.6f;

		// Enabling turns on LateUpdate and FixedUpdate, which need the positions set above, and
		// lets Stop take effect.
		enabled = true;

		// Start moving cam
		yield return new WaitForSeconds (0.7f);
		float duration = 2.5f;
		LeanTween.move (camerasGroup.gameObject, camerasGroup.position + new Vector3 (-3f, 5f, -30f), duration).setEaseInOutCubic ();
		LeanTween.value (gameObject, (float val) => {
			camFocus = Vector3.Lerp (initialCamFocus, initialCamFocus + new Vector3 (2f, 1f, 0f), val);
		}, 0f, 1f, duration).setEaseInOutCubic ();

		// Shoot
		yield return new WaitForSeconds (duration);
		// The reached focus height becomes the base of the follow mode's vertical lerp.
		initialCamFocus.y = camFocus.y;
		camMode = CamMode.followinx;
		athlete.gun.Fire ();
		athlete.body.AddForce (Vector3.right * 5f, ForceMode.Impulse);
		LeanTween.move (camerasGroup.gameObject, camerasGroup.position + new Vector3 (17f, 0f, 0f), 2.5f).setEaseInOutCubic ();

		// Shoot continuously
		yield return new WaitForSeconds (1f);
		athlete.gun.Fire ();
		// Waits from here run on scaled time, so under slow motion they last longer in real time.
		SingletonMonoBehaviour<TimeScaler>.instance.ChangeTimeScale (0.5f, 0.5f);

		yield return new WaitForSeconds (missLanding ? 0.8f : 0.702f);
		athlete.gun.Fire ();

		// Cover landing scene in slow-mo
		athlete.athleteAnimator.ragdollTransitionScript.ForceTransitionPosition (true, new Vector3 (endX, 0f, 0f));
		yield return new WaitForSeconds (0.4f);
		SingletonMonoBehaviour<TimeScaler>.instance.ChangeTimeScale (1f, 0.3f);

		yield return new WaitForSeconds (1.3f);

		// The presentation is shown only if it is not already showing.
		if (!SingletonMonoBehaviour<EventController>.instance.eventPresentation.isShowing) {
			SingletonMonoBehaviour<EventController>.instance.eventPresentation.Show (true, 0f);
		}

		yield return new WaitForSeconds (2f);

		SingletonMonoBehaviour<EventController>.instance.athletes[0].athleteAnimator.PlayPerfectLandingSuccess ();

		SingletonOverScenes<CrowdControl>.instance.IntroWow ();
		yield return new WaitForSeconds (0.8f);

		SingletonMonoBehaviour<EventController>.instance.introCamera.LoopPans (1);

		// Restores the saved settings so the normal event can run.
		Stop ();

	}

	void LateUpdate () {
		camerasGroup.LookAt (camFocus);

		if (camMode == CamMode.followinx) {
			float focusTargetX = athlete.centerJoint.position.x + 2f; 
			if (focusTargetX > camFocus.x) {
				// The step is deltaTime times the gap, so a 4-unit gap at 60 fps closes about
				// 0.067 this frame. The focus only moves forward.
				camFocus.x = Mathf.MoveTowards (camFocus.x, focusTargetX, Time.deltaTime * (focusTargetX - camFocus.x));
			}
			// Lerp clamps t. An athlete at y = 2 gives the base height, y = 7 gives halfway, and y
			// = 12 or above gives 9.
			camFocus.y = Mathf.Lerp (initialCamFocus.y, 9f, (athlete.centerJoint.position.y - 2f) * 0.1f);
		}
	}

	void FixedUpdate () {
		// Once past endX, each physics step moves the athlete back by the overshoot and zeroes its
		// x velocity. The flag keeps this going even if the athlete drops back.
		if (athlete.centerJoint.position.x > endX || hasReachedLandingSpot) {
			float lateX = endX - athlete.centerJoint.position.x;
			athlete.transform.position += Vector3.right * lateX;
			Vector3 vel = athlete.body.velocity;
			vel.x = 0f;
			athlete.body.velocity = vel;
			hasReachedLandingSpot = true;
		}
	}

	public void Stop () {
		// A second call, or a call before JumpRoutine enables the component, does nothing.
		if (!enabled) return;
		StopAllCoroutines ();
		enabled = false;

		LeanTween.cancel (camerasGroup.gameObject);
 		LeanTween.cancel (gameObject);

		SingletonMonoBehaviour<TimeScaler>.instance.ChangeTimeScale (1f, 0.1f);
		
		athlete.dontLandOnFeet = landOnFeetSetting;
		SingletonMonoBehaviour<EventController>.instance.eventRules.landingPose = landingPoseSetting;
		athlete.cantCorrect = cantCorrectSetting;
		athlete.gameObject.layer = layerBefore;
		athlete.athleteAnimator.ragdollTransitionScript.ForceTransitionPosition (false, null);

		ShowHiddenObjects ();
	}

	public void ShowHiddenObjects () {
		foreach (GameObject go in hiddenObjects) {
			go.SetActive (true);
		}
		hiddenObjects.Clear ();
	}

}
