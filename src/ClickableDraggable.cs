/*
 * Separates taps from drags: moves are ignored until the finger leaves a dead zone around where
 * the press began, and a release without a drag calls Clicked.
 */
using UnityEngine;

public class ClickableDraggable : Draggable
{
	protected bool isPressed {get; private set;}
	protected bool isBeingDragged {get; private set;}
	
	private Vector2 _startPressPosition;
	public float dragDeadZone = 0.02f;
	
	public override void FingerMoved(Vector2 toScreenPosition)
	{
		if(DragCheck(toScreenPosition))
			Drag(toScreenPosition);
	}

	protected bool DragCheck(Vector2 toScreenPosition)
	{
		if (!isBeingDragged)
		{
			if (!isPressed)
			{
				_startPressPosition = toScreenPosition;
				isPressed = true;
			}
			
			// The distance is divided by screen height, so 0.02 on a 1000-pixel-high screen needs
			// more than 20 pixels; the move that first crosses the zone still returns false.
			float distance = Vector2.Distance(_startPressPosition, toScreenPosition);			
			distance /= Screen.height;		
			
			if(distance > dragDeadZone)
				isBeingDragged = true;

			return false;
		}

		return true;
	}
	
	public override void FingerUp()
	{
		base.FingerUp();
		
		if(!isBeingDragged)
			Clicked();
		
		isPressed = false;
		isBeingDragged = false;
	}
	
	public void OverrideThisClick()
	{
		isBeingDragged = true;
	}

	protected virtual void Clicked()
	{
	}
}
