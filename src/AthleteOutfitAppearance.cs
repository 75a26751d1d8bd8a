/*
 * Applies a named outfit from an outfit data asset to an athlete model. LoadOutfit takes the first
 * entry whose resource string matches the name and destroys the attachment objects spawned by the
 * previous call. It then sets the shirt and pants materials and spawns that entry's attachment
 * prefabs under bodyInstanceGroup. The attachments list is the only record of spawned objects, so
 * later calls rely on it for cleanup.
 */
using UnityEngine;
using System.Collections.Generic;

public class AthleteOutfitAppearance : MonoBehaviour
{
	public bool setToUiLayer;
	public AthleteOutfitsScriptableObject athleteOutfitData;
	public GameObject shirtObject;
	public GameObject pantsObject;
	public Transform bodyInstanceGroup;
	[HideInInspector]
	public List<GameObject> attachments;


	public void LoadOutfit(string outfitName = "")
	{
		if (string.IsNullOrEmpty(outfitName))
		{
			// A null or empty name leaves the current outfit and its attachments untouched.
			return;
		}

        bool foundShirtData = false;
		for (int i = 0; i < athleteOutfitData.shirtData.Length; i++)
		{
			if (!string.IsNullOrEmpty(outfitName) && athleteOutfitData.shirtData[i].resource == outfitName)
			{
				// Destroy existing attachments:
				for (int j = 0; j < attachments.Count; j++)
				{
					Destroy(attachments[j]);
				}
				attachments = new List<GameObject>();

				// Set up shirt and pants textures & colors:
				shirtObject.GetComponent<Renderer>().material.color = athleteOutfitData.shirtData[i].shirtColor;
				shirtObject.GetComponent<Renderer>().material.mainTexture = athleteOutfitData.shirtData[i].shirtTexture;
				// Only the pants color is applied; the pants texture is not changed.
				pantsObject.GetComponent<Renderer>().material.color = athleteOutfitData.shirtData[i].pantsColor;

				// Instantiate new attachments:
				for (int j = 0; j < athleteOutfitData.shirtData[i].attachments.Length; j++)
				{
					GameObject newAttachment = Instantiate(athleteOutfitData.shirtData[i].attachments[j], bodyInstanceGroup);
					newAttachment.transform.localPosition = Vector3.zero;
					if (setToUiLayer)
					{
						// Only the root of each spawned attachment is moved to the UI layer; its
						// child objects keep their prefab layers.
						newAttachment.layer = LayerMask.NameToLayer("UI");
					}
					attachments.Add(newAttachment);
				}

                foundShirtData = true;
				break;
			}
		}

        // When no entry matches, nothing is changed and only a log message is written.
        if(!foundShirtData)
        {
			Debug.Log("<color=orange>Outfit not found: </color><color=cyan>" + outfitName + "</color><color=orange> Add it to the AthleteShirtsScriptableObject</color>");
        }
	}
}
