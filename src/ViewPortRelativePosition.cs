/*
 * Places the object at a viewport point of a camera plus a world offset, in edit mode as well;
 * horizontalOnly keeps the current y and z.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ViewportRelativePosition : MonoBehaviour 
{		
	public Vector3 viewPortPosition;

	public Vector3 offsetInWorld;
	
	public Camera cam;

	public bool horizontalOnly = true;
	
	void Awake () 
	{
		SetCamera(cam);
	}

	public void SetCamera(Camera cam)
	{
		if (cam == null)
			cam = Camera.main;

		this.cam = cam;
		
		// Viewport z is the distance from the camera; the else branch below replaces the world z
		// with viewport z plus offset z.
		Vector3 viewPortToWorld = cam.ViewportToWorldPoint(viewPortPosition) + offsetInWorld;

		if (horizontalOnly)
		{
			viewPortToWorld.y = transform.position.y;
		
			viewPortToWorld.z = transform.position.z;
		}
		else
		{
			viewPortToWorld.z = viewPortPosition.z + offsetInWorld.z;
		}

		transform.position = viewPortToWorld;
	}
}
