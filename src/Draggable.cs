/*
 * Moves the object to follow a touch on the plane of its own depth, using the camera that
 * TouchControls assigned. It keeps the finger-to-object offset from the first drag, so the object
 * does not snap to the finger.
 */
using UnityEngine;

public class Draggable : TouchReceiver
{
	private Vector3 _currentDragOffset;
	private bool _dragOffsetSet;
	
	public override void FingerMoved(Vector2 toScreenPosition)
	{
		Drag(toScreenPosition);
	}

	protected virtual void Drag(Vector2 toScreenPosition)
	{
		Vector3 touchPoint = touchCamera.ScreenToWorldPoint(toScreenPosition);

		touchPoint.z = transform.position.z;

		// Captured once per touch; FingerUp and FingerCancel clear the flag, so the next touch
		// takes a fresh offset.
		if (!_dragOffsetSet)
		{
			_currentDragOffset = touchPoint - transform.position;
			_dragOffsetSet = true;
		}

		transform.position = DragPositionModifier(touchPoint);
	}
	
	protected virtual Vector3 DragPositionModifier(Vector3 dragToPoint)
	{
		dragToPoint -= _currentDragOffset;
		
		return dragToPoint;
	}

	public override void FingerUp()
	{
		base.FingerUp();
		_dragOffsetSet = false;
		_currentDragOffset = Vector3.zero;
	}
	
	public override void FingerCancel()
	{
		base.FingerCancel();
		_dragOffsetSet = false;
	}
	
	private void OnDrawGizmos()
	{
		if (_dragOffsetSet)
		{
			Gizmos.color = Color.cyan;
			Gizmos.DrawLine(transform.position, transform.position + _currentDragOffset);
			Gizmos.DrawSphere(transform.position + _currentDragOffset, 0.2f);
		}
	}
}
