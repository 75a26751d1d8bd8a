/*
 * Adds momentum: drags record velocity from each frame's displacement. When no drag is active, the
 * object keeps moving, slows by deceleration units per second and passes through
 * DragPositionModifier so subclasses can limit it.
 */
using UnityEngine;

namespace NorreTo
{
	public class SlidingClickableDraggable : ParentTouchReceiver
	{
		protected Vector3 velocity;
		private Vector3 velocityDir;

		[Header("Sliding")] public float deceleration = 10f;
		public float maxSpeed = 100f;

		/// <summary>
		/// Holds the last two finger positions, and FingerMoved forwards the older one, one sample
		/// behind. FingerDown seeds the newer slot, so the first forwarded move is the press point.
		/// </summary>
		private Vector3[] prevScreenPositions = new []{Vector3.zero, Vector3.zero};

		protected virtual void Update()
		{
			if (!isBeingDragged)
			{
				velocity = Vector3.MoveTowards(velocity, Vector3.zero, Time.deltaTime * deceleration);

				Vector3 position = transform.position + velocity * Time.deltaTime;

				position = DragPositionModifier(position);

				transform.position = position;
				TryKeepColliderPosition();
			}
		}
		
		protected override void Drag(Vector2 toScreenPosition)
		{
			Vector3 lastPosition = transform.position;
			
			base.Drag(toScreenPosition);
			
			velocity = (transform.position - lastPosition) / Time.deltaTime;
		}

		public override void FingerMoved(Vector2 toScreenPosition)
		{
			prevScreenPositions[0] = prevScreenPositions[1];
			prevScreenPositions[1] = toScreenPosition;
			
			base.FingerMoved(prevScreenPositions[0]);
		}

		public override void FingerDown(Vector2 screenPosition, Vector3 worldPosition)
		{
			base.FingerDown(screenPosition, worldPosition);
			
			prevScreenPositions[1] = screenPosition;
			
			velocity = Vector3.zero;
		}

		public override void FingerUp()
		{			
			base.FingerUp();
			

			// Caps the release speed the object slides off with.
			velocity = Vector3.ClampMagnitude(velocity, maxSpeed);
		}
		
	}
}
