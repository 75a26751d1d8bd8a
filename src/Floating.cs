/*
 * Applies a damped upward force to a Rigidbody on each physics step while a point offset from it
 * sits below waterLevel plus floatHeight. While floating it can also bleed off x velocity at 2 per
 * second and z spin at 10 per second.
 */
using UnityEngine;

public class Floating : MonoBehaviour {

	[System.Serializable]
	public class Settings{
		public float waterLevel = -0.2f;
		public float floatHeight = 1f;
		public float bounceDamp = 0.1f;
	}

	public Settings waterSettings;
	public Vector3 buoyancyCentreOffset;
	public Rigidbody body;

    public bool dampAllMovementWhenFloating = true;

	void Start () {
		if(!body){
			body = GetComponent<Rigidbody>();
		}
	}

	void FixedUpdate () {
		Vector3 actionPoint = transform.position + transform.TransformDirection(buoyancyCentreOffset);
		// Example with the defaults: a point at y -0.7 gives 1 - (-0.5 / 1) = 1.5, while a point
		// at y 0.8 gives 0, so no force is applied. The force grows the deeper the point sinks.
		float force = 1f - ((actionPoint.y - waterSettings.waterLevel) / waterSettings.floatHeight);
		if(force > 0f){
			Vector3 buoyancy = -Physics.gravity * (force - body.velocity.y * waterSettings.bounceDamp);
			body.AddForceAtPosition(buoyancy,actionPoint);

            if(dampAllMovementWhenFloating)
            {
                // X movement more or less immediately stops because of drag
                Vector3 veloc = body.velocity;
                veloc.x = Mathf.MoveTowards(veloc.x, 0f, Time.fixedDeltaTime * 2f);
                body.velocity = veloc;

                // Y wobble slows down slower
                Vector3 angularV = body.angularVelocity;
                angularV.z = Mathf.MoveTowards(angularV.z, 0f, Time.fixedDeltaTime * 10f);
                body.angularVelocity = angularV;
            }
		}
	}
}
