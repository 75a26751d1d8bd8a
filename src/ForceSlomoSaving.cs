/*
 * Checks once, when the first athlete's center joint passes this object's x. If its height is
 * strictly between minHeight and maxHeight, the running rules enter slomo. Either way the
 * component then disables itself, so it can trigger at most once.
 */
using UnityEngine;

public class ForceSlomoSaving : MonoBehaviour, ICourseObjectComponent
{
	private Transform targetAthlete;
	private RunningRules rules;

	public float minHeight;
	public float maxHeight = 50f;

	private void Start()
	{
		targetAthlete = SingletonMonoBehaviour<EventController>.instance.athletes[0].centerJoint;
		rules = SingletonMonoBehaviour<EventController>.instance.eventRules as RunningRules;
	}

	private void Update()
	{
		if (targetAthlete.position.x > transform.position.x)
		{
			if (targetAthlete.position.y > minHeight)
			{
				if (targetAthlete.position.y < maxHeight)
				{
					rules.Slomo();
				}
			}

			enabled = false;
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.green;

		// Draws the vertical height window, with short tick marks at both bounds.
		Gizmos.DrawLine(new Vector3(transform.position.x, minHeight, 0f), new Vector3(transform.position.x, maxHeight, 0f));
		Gizmos.DrawLine(new Vector3(transform.position.x - 0.3f, maxHeight, 0f), new Vector3(transform.position.x + 0.3f, maxHeight, 0f));
		Gizmos.DrawLine(new Vector3(transform.position.x - 0.3f, minHeight, 0f), new Vector3(transform.position.x + 0.3f, minHeight, 0f));

	}
}
