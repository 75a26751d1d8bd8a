/*
 * Plays the footsteps sound on each footstep animation event, but only while the athlete is on the
 * ground and its rigidbody is not kinematic.
 */
using UnityEngine;

public class AthleteSounds : MonoBehaviour
{
	public AnimationSoundEvents footstepEvent;
	
	private Athlete athlete;


	private void Start()
	{
		athlete = GetComponent<Athlete>();
		footstepEvent.OnEventTriggered += OnFootstep;
	}
	
	
	private void OnFootstep(string id)
	{
		if (athlete.groundStatus == Athlete.GroundStatus.OnGround && !athlete.body.isKinematic)
	    {
			AudioHub.instance.Play("footsteps");
	    }
	}
}
