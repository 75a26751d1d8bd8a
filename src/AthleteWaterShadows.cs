/*
 * In diving events only, places one flat shadow at height yPos under each athlete part and shrinks
 * it as the part rises. shadows and athleteParts are paired by index, so shadows needs at least as
 * many entries as athleteParts.
 */
using UnityEngine;

public class AthleteWaterShadows : MonoBehaviour
{
    public Transform[] shadows;
    public Transform[] athleteParts;
    public float yPos = 1;
    public float scaleInAtDistance = 5;

    private bool shadowsEnabled;


    private void Start()
    {
        // Without an event controller the shadows stay disabled.
        EnableShadows(SingletonMonoBehaviour<EventController>.instance != null && SingletonMonoBehaviour<EventController>.instance.eventRules.eventScene == GameController.EventName.Diving);
	}
	
	private void EnableShadows(bool setOn)
	{
		for (int i = 0; i < shadows.Length; i++)
		{
            shadows[i].gameObject.SetActive(setOn);
		}
        shadowsEnabled = setOn;
	}


    private void LateUpdate()
    {
        if (shadowsEnabled)
		{
			for (int i = 0; i < athleteParts.Length; i++)
			{
                // Set shadow position:
                Vector3 newPos = athleteParts[i].position;
                newPos.y = yPos;
                shadows[i].position = newPos;

                // Set shadow rotation:
                shadows[i].rotation = Quaternion.identity;

                // Scale shadows down as the object gets further away from the water:
                float distanceFromWater = athleteParts[i].position.y - yPos;
                // Example with defaults: a part at y 3.5 gives (3.5 - 1) / 5 = 0.5, so scale 0.5;
                // at y 6 or above the scale is 0, and below yPos the clamp keeps full size.
                distanceFromWater = Mathf.Clamp01(distanceFromWater / scaleInAtDistance);
                float scale = Mathf.Lerp(1f, 0f, distanceFromWater);
                shadows[i].localScale = Vector3.one * scale;
            }
        }
    }
}
