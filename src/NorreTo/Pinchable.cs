/*
 * Pans with the inherited sliding drag and zooms an orthographic camera by a two-finger pinch,
 * easing its size toward a clamped target each frame. With useBorders on, each axis of the
 * position is held between border limits shrunk by the camera's half-extents, using the same
 * rubber band as a drag past the limits. Pressing well outside the limits rescales the overshoot,
 * so the drag takes over without a jump.
 */
using UnityEngine;

namespace NorreTo
{
	public class Pinchable : SlidingClickableDraggable
	{
		[Header("Pinching")]
		public Camera cam;

		[Tooltip("If set this camera transform will be dragged instead of the gameObject this component is attached to")]
		public Transform cameraTransformToMove;
		
		/// <summary>
		/// Size the camera eases toward in UpdateZoom; ChangeZoom and SetTargetZoom clamp it to
		/// minZoom..maxZoom.
		/// </summary>
		protected float targetZoom;

		[Header("Rubberband")] 
		public bool useBorders;
		
		public Vector2 minBorder;
		public Vector2 maxBorder;
		
		public float maxZoom = 10f;
		public float minZoom = 3f;

		public float zoomSpeed = 10f;

		public float pinchScale = 1f;
		
		[Tooltip("Strength of rubberbanding when dragging past limits. Set to <0 to elect rubberbanding")]
		[Range(-0.1f, 1f)]
		public float rubberBandStrength = 0.55f;
		
		protected virtual void Start()
		{
			targetZoom = cam.orthographic ? cam.orthographicSize : cam.fieldOfView;
		}
		
		protected override void Update()
		{
			base.Update();
			UpdateZoom();
		}

		public override void FingerMoved(Vector2 toScreenPosition)
		{
			base.FingerMoved(toScreenPosition);

			// Reads the first two touches from Input directly. Fingers spreading from 200 to 240
			// pixels apart give -40, which shrinks the target size (zooming in) by 40 times
			// pinchScale before the clamp.
			if (Input.touchCount == 2)
			{
				Touch touchZero = Input.GetTouch(0);
				Touch touchOne = Input.GetTouch(1);

				Vector2 touchZeroPrev = touchZero.position - touchZero.deltaPosition;
				Vector2 touchOnePrev = touchOne.position - touchOne.deltaPosition;

				float prevMagnitude = (touchZeroPrev - touchOnePrev).magnitude;
				float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

				float difference = prevMagnitude - currentMagnitude;

				ChangeZoom(difference * pinchScale);
			}
		}

		protected virtual void UpdateZoom()
		{
			// Moves deltaTime * zoomSpeed of the remaining gap each frame, about 0.16 at 60 fps
			// with the default 10, so the zoom settles smoothly.
			cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, targetZoom, Time.deltaTime * zoomSpeed);
		}
		
		protected void ChangeZoom(float delta)
		{
			targetZoom = Mathf.Clamp(targetZoom + delta, minZoom, maxZoom);
		}

		protected void SetTargetZoom(float target)
		{
			targetZoom = Mathf.Clamp(target, minZoom, maxZoom);
		}

		protected void SetZoom(float zoom)
		{
			SetTargetZoom(zoom);
			// The camera takes the unclamped value at once, then eases to the clamped target if
			// the two differ.
			cam.orthographicSize = zoom;
		}

		protected override Vector3 DragPositionModifier(Vector3 dragToPoint)
		{
			Vector3 lastPosition = transform.localPosition;
			
			dragToPoint = base.DragPositionModifier(dragToPoint);
			if (!useBorders)
				return dragToPoint;

			Vector3 localPoint = transform.InverseTransformPoint(dragToPoint) + lastPosition;
			
			Vector2 cameraRelativeMin = CameraRelativeMin();
			Vector2 cameraRelativeMax = CameraRelativeMax();

			localPoint.x = LimitPosition(localPoint.x, lastPosition.x, cameraRelativeMin.x, cameraRelativeMax.x);
			localPoint.y = LimitPosition(localPoint.y, lastPosition.y, cameraRelativeMin.y, cameraRelativeMax.y);
			
			dragToPoint = transform.TransformPoint(localPoint) - lastPosition;

			return dragToPoint;
		}

		/// <summary>
		/// Same rubber band as DraggableBar: a strength of zero or less clamps. Otherwise an
		/// overshoot loses a strength fraction while dragged and a smaller per-frame fraction while
		/// sliding, and sliding in from inside stops at the limit.
		/// </summary>
		private float LimitPosition(float position, float lastPosition, float min, float max)
		{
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

		protected Vector2 CameraRelativeMin()
		{
			// orthographicSize is half the view height, and times aspect it is half the width: a
			// min border of (-20, -10) with size 5 and aspect 2 gives (-10, -5).
			return minBorder + new Vector2(cam.orthographicSize * cam.aspect, cam.orthographicSize);
		}

		protected Vector2 CameraRelativeMax()
		{
			return maxBorder - new Vector2(cam.orthographicSize * cam.aspect, cam.orthographicSize);			
		}
		
		public override void FingerDown(Vector2 screenPosition, Vector3 worldPosition)
		{
			base.FingerDown(screenPosition, worldPosition);

			if (useBorders)
			{
				Vector3 position = transform.localPosition;

				Vector2 cameraRelativeMin = CameraRelativeMin();
				Vector2 cameraRelativeMax = CameraRelativeMax();
			
				position.x = RubberBandDragPosition(position.x, cameraRelativeMin.x, cameraRelativeMax.x);
				position.y = RubberBandDragPosition(position.y, cameraRelativeMin.y, cameraRelativeMax.y);

				transform.localPosition = position;
			}
		}

		private float RubberBandDragPosition(float axisValue, float min, float max)
		{
			if (axisValue < min - 0.2f || axisValue > max + 0.2f)
			{
				OverrideThisClick();
				
				float targetValue;

				if (axisValue < min)
					targetValue = min;
				else if (axisValue > max)
					targetValue = max;
				else return axisValue;

				float difference = axisValue - targetValue;

				// Inverts the drag damping so the overshoot looks the same once dragged: 0.45 past
				// a limit becomes 1.0 at strength 0.55.
				difference *= 1f / (1f - rubberBandStrength);

				axisValue = targetValue + difference;
			}
			
			return axisValue;
		}


		private void OnDrawGizmos()
		{
			Gizmos.color = Color.cyan;
			
			Gizmos.DrawLine(transform.position - new Vector3(minBorder.x, minBorder.y), transform.position - new Vector3(minBorder.x, maxBorder.y));
			Gizmos.DrawLine(transform.position - new Vector3(minBorder.x, maxBorder.y), transform.position - new Vector3(maxBorder.x, maxBorder.y));
			Gizmos.DrawLine(transform.position - new Vector3(maxBorder.x, maxBorder.y), transform.position - new Vector3(maxBorder.x, minBorder.y));
			Gizmos.DrawLine(transform.position - new Vector3(maxBorder.x, minBorder.y), transform.position - new Vector3(minBorder.x, minBorder.y));
			
		}
	}
}
