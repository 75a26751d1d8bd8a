/*
 * Restricts dragging to one local axis, chosen by x, and keeps that coordinate between min and
 * max. It either clamps or uses a rubber band that lets the bar overshoot and eases it back while
 * it slides. Catching the bar well past a limit rescales the overshoot, so the drag picks it up
 * where it is.
 */
using UnityEngine;

namespace NorreTo
{
	public class DraggableBar : SlidingClickableDraggable
	{
		public bool x;
		public float min;
		public float max = 1f;
		
		[Tooltip("Strength of rubberbanding when dragging past limits. Set to <0 to elect rubberbanding")]
		[Range(-0.1f, 1f)]
		public float rubberBandStrength = 0.55f;
		
		protected override Vector3 DragPositionModifier(Vector3 dragToPoint)
		{
			Vector3 lastPosition = transform.localPosition;

			dragToPoint = base.DragPositionModifier(dragToPoint);
						
			Vector3 localPoint = transform.InverseTransformPoint(dragToPoint) + lastPosition;
			
			if (x)
			{
				localPoint.y = transform.localPosition.y;

				localPoint.x = LimitPosition(localPoint.x, lastPosition.x);
			}
			else
			{
				localPoint.x = transform.localPosition.x;
				localPoint.y = LimitPosition(localPoint.y, lastPosition.y);
			}
			
			dragToPoint = transform.TransformPoint(localPoint) - lastPosition;
			
			return dragToPoint;
		}
		
		private float LimitPosition(float position, float lastPosition)
		{
			// Zero or less clamps hard. Otherwise, dragged to 1.4 with max 1 and strength 0.55,
			// the overshoot of 0.4 loses 0.22 and shows 1.18. While sliding, the pull is strength
			// times deltaTime times 10 per frame, and crossing the limit from inside stops at it.
			if(rubberBandStrength > 0)
			{
				float targetValue;

				if (position < min)
				{
					targetValue = min;

					if(!isBeingDragged && lastPosition >= min)
						return min;
				}
				else if (position > max)
				{
					targetValue = max;

					if(!isBeingDragged && lastPosition <= max)
						return max;
				}
				else 
					return position;

				velocity = Vector3.zero;

				float difference = position - targetValue;

				float finalRubberband = rubberBandStrength;

				if (!isBeingDragged) finalRubberband *= Time.deltaTime * 10f;

				float add = difference * finalRubberband;

				position -= add;
			}
			else
				position = Mathf.Clamp(position, min, max);

			return position;
		}


		public override void FingerDown(Vector2 screenPosition, Vector3 worldPosition)
		{
			base.FingerDown(screenPosition, worldPosition);

			Vector3 position = transform.localPosition;
			
			float axisValue = x ? position.x : position.y;
		
			if (axisValue < min - 0.2f || axisValue > max + 0.2f)
			{
				OverrideThisClick();
				
				float targetValue;

				if (axisValue < min)
					targetValue = min;
				else if (axisValue > max)
					targetValue = max;
				else return;

				float difference = axisValue - targetValue;

				// Undoes the drag's damping, which keeps 1 - strength of the overshoot: 1.45 with
				// max 1 and strength 0.55 becomes 2.0, which the next drag maps back to 1.45.
				difference *= 1f/(1f - rubberBandStrength);

				axisValue = targetValue + difference;
								
				if (x)
					position.x = axisValue;
				else 
					position.y = axisValue;

				transform.localPosition = position;
			}
		}
	}
}
