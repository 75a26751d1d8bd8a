/*
 * RotationAnimator course component that also draws a magenta wire-sphere gizmo.
 */
using UnityEngine;

public class RotationAnimator_RunGun : RotationAnimator, ICourseObjectComponent
{
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.magenta;

		Gizmos.DrawWireSphere(transform.position, 0.60f);
	}
}
