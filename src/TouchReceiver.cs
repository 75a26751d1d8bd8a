/*
 * Base for touch targets: every callback is a no-op, GetReceiver returns the component itself, and
 * TouchControls sets touchCamera, which is kept out of serialization.
 */
using UnityEngine;

public class TouchReceiver : MonoBehaviour
{
	[System.NonSerialized] public Camera touchCamera;
	
	public virtual TouchReceiver GetReceiver()
	{
		return this;
	}
	
	public virtual void FingerMoved(Vector2 toScreenPosition){}
	public virtual void FingerUp(){}
	public virtual void FingerDown(Vector2 screenPosition, Vector3 worldPosition){}
	public virtual void FingerCancel(){}
	public virtual void AnotherFingerDown(Vector2 screenPosition,  Vector3 worldPosition){}
}
