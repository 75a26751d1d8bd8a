/*
 * Follows the player on each late update. It eases its position toward an offset target that grows
 * with smoothed speed, turns about Y with the raw speed, and pulls the camera group back along
 * local Z as speed rises. Start records the group's starting Z and Y angle as the baseline.
 */
using UnityEngine;

public class GalnefenCamera : MonoBehaviour {
	public Vector3 cameraOffset = new Vector3(2.0f, 1.7f, 0.0f);
	public Vector3 speedCameraOffset = new Vector3(0.3f, 0.1f, 0.0f);
	public Transform cameraGroup;
	public Rigidbody playerRigidbody;
	public float followSpeed = 20.0f;
	public Transform followObject;
	public float speedZoomAmount = 1.5f;
	public float zoomSpeed = 1.0f;
	public float speedRotationAmount = 0.5f;
	public float rotationSpeed = 2.0f;
	public Transform playerRootJoint;
	private float clampAtSpeed = 10.0f;
	private float lerpedSpeedValue;

	private float defaultCameraZoom;
	private float defaultCameraRot;
	
	void Start() {
		defaultCameraZoom = cameraGroup.localPosition.z;
		defaultCameraRot = cameraGroup.localEulerAngles.y;
	}
	
	void LateUpdate() {
		float speed = playerRigidbody.velocity.magnitude;
		// Speed is capped at clampAtSpeed (10) before smoothing. At the cap the offset gains 10
		// times speedCameraOffset, so the defaults move it from (2, 1.7, 0) to (5, 2.7, 0).
		lerpedSpeedValue = Mathf.Lerp(lerpedSpeedValue, Mathf.Clamp(speed, 0, clampAtSpeed), Time.deltaTime * 1.0f);
		Vector3 currentCameraOffset = cameraOffset + lerpedSpeedValue * speedCameraOffset;
		
		Vector3 target = new Vector3(playerRootJoint.position.x, followObject.position.y, followObject.position.z);
		transform.position = Vector3.Lerp(transform.position, target + currentCameraOffset, Time.deltaTime * followSpeed);

		// The rotation and zoom use the raw, unsmoothed speed, so they react faster than the
		// position offset.
		float rotDiff = speed * speedRotationAmount - defaultCameraRot;
		Quaternion targetRot = Quaternion.Euler(0.0f, rotDiff, 0.0f);
		transform.rotation = Quaternion.Lerp(transform.rotation, targetRot, Time.deltaTime * rotationSpeed);

		cameraGroup.localPosition = Vector3.Lerp(cameraGroup.localPosition, new Vector3(0.0f, 0.0f, defaultCameraZoom - speed * speedZoomAmount), Time.deltaTime * zoomSpeed);
	}
}
