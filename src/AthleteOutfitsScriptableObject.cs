/*
 * Data asset listing outfits, each looked up by its resource string and supplying shirt texture
 * and color, pants color and attachment prefabs.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AthleteShirtsData", menuName = "Sports/AthleteShirtsData", order = 2)]
public class AthleteOutfitsScriptableObject : ScriptableObject
{
	[System.Serializable]
	public class OutfitData
	{
		public string resource;
		public Texture2D shirtTexture;
		public Color shirtColor;
		public Color pantsColor;
		public GameObject[] attachments;
	}
	
	public OutfitData[] shirtData;
}
