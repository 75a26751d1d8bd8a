/*
 * Shows and toggles the global pro mode on the map. SetAvailable moves the switch 4 units up out
 * of view when pro play is unavailable or its reward is still locked. OnButton either explains the
 * unlock level for the selected zone or flips GameController.proMode, updates the two indications
 * and tells the MapController.
 */
using System;
using UnityEngine;
using NorreTo;

public class ProModeSwitch : MonoBehaviour
{
	public GameObject proIndication;
	public GameObject standardIndication;

	public GameObject proTween;
	public GameObject standardTween;

	Vector3 defaultPosition;

	void Start ()
	{
		defaultPosition = transform.localPosition;
		SetActiveMode (SingletonOverScenes<GameController>.instance.proMode);
	}

	public void SetAvailable(bool isAvailable, bool animate)
	{
		var levelManager = SingletonMonoBehaviour<MapController>.instance.levelManager;
		// A locked reward overrides the caller: the switch is hidden and placed without animation.
		if (!levelManager.IsRewardUnlocked(LevelManager.Reward.Type.mediterraneanPro)){
			isAvailable = false;
			animate = false;
		}

		SetActiveMode (SingletonOverScenes<GameController>.instance.proMode);
		var targetPosition = defaultPosition;
		if (!isAvailable) {
			targetPosition.y += 4f;
		}
		// Cancelling first keeps an earlier move from fighting the new target.
		LeanTween.cancel (gameObject);
		if (animate) {
			LeanTween.moveLocal (gameObject, targetPosition, 0.5f).setEaseInOutCubic();
		} else {
			transform.localPosition = targetPosition;
		}
	}

	public void OnButton()
	{
		var mapZone = SingletonMonoBehaviour<MapController>.instance.mapScrolling.selectedZone;

		// With no zone selected, the press toggles the mode instead of showing a message.
		if (mapZone && !mapZone.proUnlocked){
			var condition = SingletonMonoBehaviour<MapController>.instance.levelManager;
			var level = condition.GetRewardUnlockLevel(mapZone.unlockProCondition);

			var zoneName = mapZone.data.name;
			var messageText = zoneName + " Pro Tour unlocks at level " + level;
			SingletonMonoBehaviour<MessageBox>.instance.ShowMessage(messageText.ToUpper(), Vector3.up * 5f);
		}else{
			ToggleMode();
		}
	}

	void ToggleMode ()
	{
		bool isPro = !SingletonOverScenes<GameController>.instance.proMode;
		SingletonOverScenes<GameController>.instance.proMode = isPro;

		SetActiveMode(isPro);
		var tween = isPro ? proTween : standardTween;
		// The newly shown indication pops from 0.8 to full scale with a strong elastic overshoot.
		tween.transform.localScale = Vector3.one * 0.8f;
		LeanTween.cancel(tween);
		LeanTween.scale(tween, Vector3.one, 0.8f).setEaseOutElastic().setOvershoot(10f);

		SingletonMonoBehaviour<MapController>.instance.SetProMode();
	}

	void SetActiveMode(bool isPro)
	{
		proIndication.SetActive (isPro);
		standardIndication.SetActive (!isPro);
	}
}
