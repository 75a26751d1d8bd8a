/*
 * Each LateUpdate casts a ray down from parentObject against groundLayerMask and places
 * shadowObject at the hit. When enabled, it shrinks linearly toward zero as the drop nears 15
 * units; for example, a distance of 6 leaves 60 percent of the start scale. With no hit it is
 * scaled to zero.
 */
using UnityEngine;

public class SimpleBlobStencilShadow : MonoBehaviour 
{
	public  LayerMask groundLayerMask;
	public  GameObject shadowObject;
	public  Transform parentObject;
	private Vector3 initScale;
	private float randomZ;
	public  bool useDistanceScale = true;
	private float maxShadowDistance = 15;

	void Start()
	{
		if (parentObject == null)
			parentObject = transform;
		initScale = shadowObject.transform.localScale;

		// For example, a starting height of 5 gives 0.0005.
		randomZ = transform.position.y / 10000; // give the particles of the same object a random distance, to ease z-buffer problems
	}
	
	void LateUpdate () 
	{
		RaycastHit hit;
		if (Physics.Raycast(parentObject.position, Vector3.down, out hit, 10000, groundLayerMask))
		{
			shadowObject.transform.position = hit.point + new Vector3(0,0,randomZ);

			if (useDistanceScale)
			{
				float lerp = Mathf.Clamp01(hit.distance / maxShadowDistance);
				shadowObject.transform.localScale = Vector3.Lerp(initScale, Vector3.zero, lerp);
			}
		}
		else if (useDistanceScale)
			shadowObject.transform.localScale = Vector3.zero;
	}
}
