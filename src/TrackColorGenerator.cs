/*
 * Paints a course's colours into a 4×4 palette texture assigned to trackMaterial, and sets the sky
 * colour on any camera named BackgroundCamera. The material gets defaultTexture back when this
 * component is disabled or the application quits.
 */
using UnityEngine;

public class TrackColorGenerator : MonoBehaviour {

	public Material trackMaterial;
	public Texture defaultTexture;

	Texture2D texture;

	[System.Serializable]
	public class TrackColors {
		public Color ground;
		public Color backWall;
		public Color dirtGround1;
		public Color dirtGround2;

		public Color track1;
		public Color track2;
		public Color trackLines;

		public Color bgSeats1;
		public Color bgSeats2;
		public Color bgGround;
		public Color bgGroundDetails;
		public Color bgTopRoof;

		public Color skyColor;
	}

	public void SetTrackColors(CourseVisualsScriptableObject courseVisualsData){

		TrackColors trackColors = courseVisualsData.trackColors;

		// The previous palette is destroyed before a new one replaces it, so repeated calls do not
		// pile up textures.
		Destroy(texture);
		texture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
		// Point filtering keeps each texel a flat colour, so neighbouring palette entries do not
		// blend where meshes sample them.
		texture.filterMode = FilterMode.Point;

		// Row 3 is the top row of the texture, and the unused cells are filled with grey.
		texture.SetPixel(0, 3, trackColors.ground);
		texture.SetPixel(1, 3, trackColors.backWall);
		texture.SetPixel(2, 3, trackColors.dirtGround1);
		texture.SetPixel(3, 3, trackColors.dirtGround2);

		texture.SetPixel(0, 2, trackColors.track1);
		texture.SetPixel(1, 2, trackColors.track2);
		texture.SetPixel(2, 2, trackColors.trackLines);
		texture.SetPixel(3, 2, Color.gray);

		texture.SetPixel(0, 1, trackColors.bgSeats1);
		texture.SetPixel(1, 1, trackColors.bgSeats2);
		texture.SetPixel(2, 1, trackColors.bgGround);
		texture.SetPixel(3, 1, trackColors.bgGroundDetails);

		texture.SetPixel(0, 0, trackColors.bgTopRoof);
		texture.SetPixel(1, 0, Color.gray);
		texture.SetPixel(2, 0, Color.gray);
		texture.SetPixel(3, 0, Color.gray);

		texture.Apply();

		trackMaterial.mainTexture = texture;

		// Set the background color too
		Camera[] cameras = GameObject.FindObjectsOfType<Camera>();
		for (int i = 0; i < cameras.Length; i++)
		{
			if (cameras[i].name == "BackgroundCamera")
			{
				cameras[i].backgroundColor = trackColors.skyColor;
			}
		}
	}

	void OnDisable()
	{
		ResetMaterial();
	}

	void OnApplicationQuit()
	{
		ResetMaterial();
	}

	void ResetMaterial()
	{
		trackMaterial.mainTexture = defaultTexture;
	}
}
