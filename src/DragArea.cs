using UnityEngine;

public class DragArea : Draggable {

	public Transform moveThis;
	private bool hasDragged;

	private Vector3 lastDragPosition;
	
	/// <summary>
	/// Moves the target by the finger's world delta. The first call of each touch only records the
	/// start point, so the target does not jump.
	/// </summary>
	protected override void Drag(Vector2 toScreenPosition)
	{
		Vector3 touchPoint = Camera.main.ScreenToWorldPoint(toScreenPosition);

		// This keeps z fixed so the delta is purely in the screen plane.
		touchPoint.z = moveThis.position.z;

		if (hasDragged)
		{
			Vector3 offsetDelta = touchPoint - lastDragPosition;
			moveThis.position += offsetDelta;
		}
		else
			hasDragged = true;
		
		lastDragPosition = touchPoint;
	}

	public override void FingerUp()
	{
		base.FingerUp();
		hasDragged = false;
	}

	public override void FingerCancel()
	{
		base.FingerCancel();
		hasDragged = false;
	}
}
