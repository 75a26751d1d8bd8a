/*
 * Holds only a scale value, defaulting to 1, for other components to read.
 */
using UnityEngine;

public class FxScale : MonoBehaviour {
	[Header("used to set scale for explotionFX")]
	public float scale = 1.0f;
}
