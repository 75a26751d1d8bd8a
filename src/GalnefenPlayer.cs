/*
 * Controller for a physics runner. A pushes the body right, speed is capped, torque keeps the body
 * upright, and W, E and D switch the ragdoll state. Two looping animations blend by speed, with
 * idle-jog on layer 0 under run on layer 1.
 */
using UnityEngine;

public class GalnefenPlayer : MonoBehaviour {

	private Rigidbody playerRigidbody;
	public RagdollTransition ragdollTransitionScript;

	public Animation playerAnimation;

	//Newly added local variables
	public float runForce = 20f;
	public float maxSpeed = 10f;

	//Animation Stuff
	private string idleRunAnimation = "IdleJogg";
	private string runAnimation = "Run";
	private float currentSpeed;
	void Start () 
	{
		playerRigidbody = transform.GetComponent<Rigidbody>();

		//Lower than average center of mass will reduces tipping
		playerRigidbody.centerOfMass = Vector3.up * 1.4f;

		//Animation Stuff
		playerAnimation[idleRunAnimation].layer = 0;
		playerAnimation.Play(idleRunAnimation);
		playerAnimation[runAnimation].layer = 1;
		playerAnimation.Play(runAnimation);
	}

	void FixedUpdate()
	{
		RunJumpLogicFixedUpdate();		
	}

	void Update () 
	{
		RunJumpLogicUpdate();
		SetRunAnimationSpeed();
	}

	void SetRunAnimationSpeed()
	{
		currentSpeed = playerRigidbody.velocity.magnitude;
		// The run weight eases toward speed divided by 5, so at speed 2.5 it heads for 0.5, and at
		// 5 or more it heads for full weight.
		playerAnimation[runAnimation].weight = Mathf.Lerp(playerAnimation[runAnimation].weight, Mathf.Clamp01(currentSpeed/5f), Time.deltaTime * 20f);

		// Mostly uses run animation once currentSpeed > 5
		float animationThreshholdMovementSpeedStart = 5f;
		float toLow = currentSpeed - animationThreshholdMovementSpeedStart;
		toLow /= 3f;
		// Playback speed is (speed - 5) / 3 but never below 1: at speed 11 it is 2, and at speed 6
		// it stays at 1.
		toLow = Mathf.Clamp(toLow, 1f, float.PositiveInfinity);

		playerAnimation[runAnimation].speed = toLow;
		playerAnimation[idleRunAnimation].speed = toLow;
	}

	void RunJumpLogicUpdate()
	{
		if(Input.GetKeyDown(KeyCode.W))
		{
			ragdollTransitionScript.ToggleRagdollState(false);
		}
		else if(Input.GetKeyDown(KeyCode.E))
		{
			ragdollTransitionScript.ToggleRagdollState(true);
		}
		else if(Input.GetKeyDown(KeyCode.D))
		{
			ragdollTransitionScript.SetRagdollStateTo(true, false, false);
		}
	}

	void RunJumpLogicFixedUpdate()
	{
		if(Input.GetKey(KeyCode.A))
		{			
			playerRigidbody.AddForce(Vector3.right * runForce, ForceMode.Force);
		}

		//Speed limiter
		if(playerRigidbody.velocity.magnitude > maxSpeed)
		{
		    // Rescales the velocity to exactly maxSpeed while keeping its direction.
		    playerRigidbody.velocity = playerRigidbody.velocity.normalized * maxSpeed;
		}

		//Rotation correction
		float dif = Mathf.DeltaAngle( transform.eulerAngles.z, 0 );
		// DeltaAngle gives the signed shortest turn back to 0. At a z angle of 30 it returns -30,
		// which gives a torque of -4500 about the forward axis.
		playerRigidbody.AddTorque( Vector3.forward * dif * 150, ForceMode.Force );
		playerRigidbody.angularDrag = 10f;
	}
}
