/*
 * At start, gives each direct child that has a Renderer an UpdateShadowMaterial component; a child
 * without one passes it to its first child, if that child renders.
 */
using UnityEngine;

public class AddShadowPlaneToAllChildren : MonoBehaviour {

	private void Start ()
	{
		foreach (Transform child in transform)
		{
			if (child.gameObject.GetComponent<Renderer>() != null)
			{
				child.gameObject.AddComponent<UpdateShadowMaterial>();
			}
			else if (child.childCount > 0 && child.GetChild(0) != null && child.GetChild(0).gameObject.GetComponent<Renderer>() != null)
			{
				child.GetChild(0).gameObject.AddComponent<UpdateShadowMaterial>();
			}
		}
	}
}
