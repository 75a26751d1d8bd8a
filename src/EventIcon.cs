/*
 * Drives one event icon inside a ChampionshipPresentation: it colours up to three medal renderers
 * and a clear icon, and shows an event emblem. A press is forwarded to the parent presentation
 * unless the icon is marked daily-cleared, in which case it shakes and plays an error sound.
 * SetAsClear, NotClear and SetAsDailyChallenge share the dailyCleared flag and the clear icon's
 * visibility.
 */
using TMPro;
using UnityEngine;
using NorreTo;
using DalteRia;

public class EventIcon : MonoBehaviour
{
	public Renderer [] medals;
	public Color disableColor;
	public Color [] medalColors;

	public Renderer clearIcon;
	public Shaker clearIndicationShake;

	ChampionshipPresentation parentPresentation;
	EventEmblem emblem;

	bool dailyCleared = false;

	[HideInInspector] public int index;

	public void Start()
	{
		parentPresentation = GetComponentInParent<ChampionshipPresentation>();
	}

	public void SetEmblem(GameController.EventName eventName)
	{
		// The emblem is created once on first use and reused by later calls, so repeated calls
		// only change the shown event.
		if (emblem == null) {
			emblem = Instantiate(SingletonMonoBehaviour<MapController>.instance.eventEmblemPrefab);
			emblem.transform.SetParent (transform, false);
			emblem.gameObject.SetLayerOfChildren (gameObject.layer, false);
		}
		emblem.ShowCurrentEventIcon (eventName, false);
	}

	public void OnPressed()
	{
		if (!dailyCleared) {
			parentPresentation.OnPressedEventIcon (this);
		} else {
			clearIndicationShake.Shake(0.5f, 0.1f);
			SingletonMonoBehaviour<AudioHub>.instance.Play("error");
		}
	}

	public void SetAsClear()
	{
		clearIcon.gameObject.SetActive(true);
		dailyCleared = true;
		// Passing false keeps medals hidden by SetAsDailyChallenge hidden, while still recolouring
		// them.
		SetMedals(3, false);
	}

	public void NotClear()
	{
		clearIcon.gameObject.SetActive(false);
		dailyCleared = false;
	}

	public void SetAsDailyChallenge()
	{
		for (int i = 0; i < 3; i++) {
			medals [i].gameObject.SetActive (false);
		}
		clearIcon.gameObject.SetActive(true);
	}

	public void SetMedals(int medalValue, bool showAll = true)
	{
		if (showAll) {
			clearIcon.gameObject.SetActive(false);
		}

		// The clear icon gets the third medal colour only at a full value of 3; for example, a
		// medalValue of 2 colours medals 0 and 1 and leaves medal 2 and the clear icon in
		// disableColor.
		clearIcon.material.color = medalValue == 3 ? medalColors [2] : disableColor;

		for (int i = 0; i < 3; i++) {
			if (showAll) {
				medals [i].gameObject.SetActive (true);
			}
			if (medalValue > i) {
				medals [i].material.color = medalColors [i];
			} else {	
				medals [i].material.color = disableColor;
			}
		}
	}
}
