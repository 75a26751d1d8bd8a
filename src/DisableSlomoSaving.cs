/*
 * Turns off the running rules' slomo saving while the first athlete's center joint is between this
 * object's x and x plus distance. Once the athlete passes the far edge, it turns slomo saving back
 * on and disables itself, so it acts only once.
 */
using UnityEngine;

public class DisableSlomoSaving : MonoBehaviour, ICourseObjectComponent
{
	public float distance;
	private Transform targetAthlete;
	private RunningRules rules;

	private bool isActive;

	private void Start()
	{
		targetAthlete = SingletonMonoBehaviour<EventController>.instance.athletes[0].centerJoint;
		rules = SingletonMonoBehaviour<EventController>.instance.eventRules as RunningRules;
	}

	private void Update()
	{
		if (!isActive)
		{
			if (targetAthlete.position.x > transform.position.x)
			{
				isActive = true;
				rules.canUseSlomoSaving = false;
			}
		}
		else
		{
			if (targetAthlete.position.x > transform.position.x + distance)
			{
				isActive = false;
				enabled = false;
				rules.canUseSlomoSaving = true;
			}
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(1f, 0f, 0f, 0.2f);
		// Draws the no-slomo zone as a translucent box that spans distance along x and is centred
		// halfway into it.
		Gizmos.DrawCube(new Vector3(transform.position.x + distance * 0.5f, 10f, 0f), new Vector3(distance, 20f, 0.1f));
	}
}
