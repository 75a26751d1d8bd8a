/*
 * Moves the object back and forth between its Awake position and that position plus the offset
 * pointB. A full round trip takes duration seconds. The motion can be eased with SmoothStep and
 * can start at a random phase.
 */
using UnityEngine;

public class PingPongMovement : MonoBehaviour, ICourseObjectComponent
{
	public bool randomStartPosition = true;

	public Vector3 pointB;
	[HideInInspector] public Vector3 pointAWorld;

	public bool smoothStep = true;

	public float duration = 2f;

	private float timeOffset;
	private float timer;

	public void Awake()
	{
		pointAWorld = transform.position;
	}

	private void Start()
	{
		if(randomStartPosition)
		{
			timeOffset = Random.value * duration;
		}

		if (duration <= 0)
		{
			// Keeps the modulo and the division by halfDur in Update from working with zero.
			duration = 0.0001f;
			Debug.LogError("Duration can't be zero");
		}
	}

	private void Update()
	{
		float halfDur = duration * 0.5f;

		timer += Time.deltaTime;

		// Example: with duration 2, halfDur is 1. A value of 1.5 is on the return leg, so it folds
		// to 0.5 and normalises to 0.5.
		float value = (timer + timeOffset) % duration;

		bool backwards = value > halfDur;

		if (backwards)
		{
			value = halfDur - (value - halfDur);
		}

		value /= halfDur;

		// smooth increasation and decreasing (0 = start, 1 = end)
		if (smoothStep)
			value = Mathf.SmoothStep(0f, 1f, value);

		// move platform between point A and B (0 and 1)
		transform.position = Vector3.Lerp(pointAWorld, pointAWorld + this.pointB, value);
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.magenta;

		if (Application.isPlaying)
		{
			Gizmos.DrawSphere(pointAWorld + this.pointB, 0.2f);
			Gizmos.DrawLine(pointAWorld, pointAWorld + this.pointB);
		}
		else
		{
			Gizmos.DrawSphere(transform.position + this.pointB, 0.2f);
			Gizmos.DrawLine(transform.position, transform.position + this.pointB);
		}
	}
}
