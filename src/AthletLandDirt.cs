using UnityEngine;

public class AthletLandDirt : MonoBehaviour {

	public LayerMask groundLayerMask;
	public Athlete athlete;
	public ParticleSystem dirtPS;

	public AudioSource skidAudio;

	/// <summary>
	/// Dirt plays only in ragdoll mode with ground within 2 units below a point 1 unit up the
	/// athlete's up axis.
	/// </summary>
	void FixedUpdate () {
		Vector3 rayCastPos = athlete.transform.position + athlete.transform.up * 1.0f;
		RaycastHit hit;
		if(Physics.Raycast(rayCastPos, Vector3.down, out hit, 2.0f, groundLayerMask) && athlete.athleteAnimator.isInRagdollMode()) {
			dirtPS.transform.position = hit.point;
			dirtPS.transform.rotation = Quaternion.Euler(-90, 0, 0);
			dirtPS.Play();
		} else {
			dirtPS.Stop();
		}
	}

	void Update() {
		if(dirtPS.isPlaying == true && athlete.groundStatus != Athlete.GroundStatus.InAir && athlete.groundStatus != Athlete.GroundStatus.Hanging) { // No skid while held up off the ground
			if(skidAudio.isPlaying == false) {
				skidAudio.Play();
				// Starts silent so the ramp below fades in from zero.
				skidAudio.volume = 0.0f;
			}
			// The target volume reaches 0.8 at an X velocity of about 3.3. Motion toward negative X
			// targets silence.
			skidAudio.volume = Mathf.MoveTowards(skidAudio.volume, Mathf.Clamp01(athlete.body.velocity.x * 0.3f) * 0.8f, Time.deltaTime * 2.0f);
		} else {
			if(skidAudio.isPlaying == true) {
				skidAudio.Stop();
			}
		}
	}
}
