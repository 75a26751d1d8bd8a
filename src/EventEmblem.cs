/*
 * Shows only the icon whose entry matches the given event and hides every other one. It also tints
 * the background renderer with the matching entry's colour.
 */
using UnityEngine;


public class EventEmblem : MonoBehaviour
{

	[System.Serializable]
	public class EventIcon
	{
		public GameController.EventName eventName;
		public GameObject icon;
		public Color bgColor;
	}

	public EventIcon[] eventIcons;

	public Renderer eventIconBgRenderer;
	public Renderer eventIconBackRenderer;


	public void ShowCurrentEventIcon(GameController.EventName eventName, bool hasBack = false)
	{
		for(int i = 0; i < eventIcons.Length; i++){
			if(eventName == eventIcons[i].eventName)
			{
				// SHOW
				eventIcons[i].icon.SetActive(true);
				eventIconBgRenderer.material.color = eventIcons[i].bgColor;
				if (hasBack) {
					// With hasBack, the back renderer gets the background colour darkened 30%
					// toward black; otherwise its object is hidden. Either way, this happens only
					// when an entry matches.
					eventIconBackRenderer.material.color = Color.Lerp (eventIcons[i].bgColor, Color.black, 0.3f);
				} else {
					eventIconBackRenderer.gameObject.SetActive (false);
				}

			}
			else
			{
				// HIDE
				eventIcons[i].icon.SetActive(false);
			}
		}
	}
	
}
