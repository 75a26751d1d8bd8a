/*
 * Switches a character between an animation-driven state and a physics ragdoll, and blends it back
 * again. SetRagdollStateTo is the single switch that Start, ToggleRagdollState and FallApart all
 * go through. It sets kinematic flags, colliders, drag and joint projection on the ragdoll bodies,
 * can pin the pelvis to a separate rigidbody with a locked ConfigurableJoint, and turns the legacy
 * Animation off or on. On leaving ragdoll it records the current joint transforms into a generated
 * looping clip and plays it. A coroutine then fades that clip out over 0.25 seconds before handing
 * control back to the player collider and body.
 */
using UnityEngine;

public class RagdollTransition : MonoBehaviour 
{
	// assignables
	public Transform ragdollRootTransform;
	public Animation playerAnimation;
	public Transform pelvisTransform;
	public Rigidbody pelvisFixedJointParent;

	// components
	ConfigurableJoint pelvisConfigurableJoint;
	Rigidbody pelvisRigidbody;
	Collider  playerCollider;
	Rigidbody playerRigidbody;
	Rigidbody[]  ragdollRigidbodys;
	Collider[]   ragdollColliders;
	CharacterJoint[] ragdollCharacterJoints;
	public Transform[] animationJoints;

	// base animation
	AnimationClip animationClip;

	/// <summary>
	/// Remembers whether the last switch into ragdoll was pinned; leaving ragdoll reads it to
	/// choose the player body and collider state and whether to shift the root under the pelvis.
	/// Starting true makes the initial non-ragdoll call from Start take the pinned-style path:
	/// collider on and no position shift.
	/// </summary>
	bool wasFixedToAthleteOnRagdoll = true;
	/// <summary>
	/// Name under which the generated pose clip is added to the Animation, played, weighted and
	/// stopped.
	/// </summary>
	string RagdollPoseAnimationName = "RagdollPose";

	// public booleans
	[HideInInspector]
	public bool isRagdoll;
	[HideInInspector]
	public bool fixedToAthlete;
	public LayerMask groundLayerMask;
	public CharacterJoint[] fallApartCharacterJoints;
	public PhysicMaterial ragdollPhysicMaterial;

	/// <summary>
	/// Set by FallApart; once true, every SetRagdollStateTo call only logs and returns, and Update
	/// zeroes the player velocity each frame.
	/// </summary>
	private bool ragdollIsDestroyed = false;

	#region From Animation Fixes
	[Header("From Animation Fixes")]
	public Transform lShoulderAngle;
	public Transform rShoulderAngle;
	public Transform lAnkle;
	public Transform rAnkle;
	/// <summary>
	/// Local position written back onto both shoulder transforms each time the ragdoll is entered.
	/// </summary>
	Vector3 shoulderAngleLocalPos = new Vector3(0f, 0.2570162f, 0f);
	#endregion From Animation Fixes

	void Start()
	{
		playerCollider	   = transform.GetComponent<Collider>();
		playerRigidbody	   = transform.GetComponent<Rigidbody>();
		// GetComponentsInChildren includes the root itself, so components on ragdollRootTransform
		// are switched along with its children.
		ragdollRigidbodys  = ragdollRootTransform.GetComponentsInChildren<Rigidbody>();
		ragdollColliders   = ragdollRootTransform.GetComponentsInChildren<Collider> ();
		ragdollCharacterJoints = ragdollRootTransform.GetComponentsInChildren<CharacterJoint> ();
		pelvisRigidbody = pelvisTransform.GetComponent<Rigidbody>();
		// Applies the inspector value of isRagdoll so the first frame starts in a matching state.
		SetRagdollStateTo(isRagdoll);
	}
		

	/// <summary>
	/// Returns true if the rag doll is destroyed
	/// </summary>
	/// <returns></returns>
	public bool RagdollIsDestroyed()
	{
		return ragdollIsDestroyed;
	}


	/// <summary>
	/// Target the blend-back coroutine moves the root to, read only while useForceToPosition is
	/// true.
	/// </summary>
	Vector3 forceToPosition = new Vector3();
	bool useForceToPosition = false;

	/// <summary>
	/// Forces the transision to a position.
	/// </summary>
	/// <param name="forcePosition">If set to <c>true</c> force position.</param>
	/// <param name="forceToPosition">Force to position.</param>
	public void ForceTransitionPosition(bool forcePosition = false, Vector3? forceToPosition = null)
	{ 
		if (forcePosition)
		{ 
			useForceToPosition = true;
			// A null position becomes Vector3.zero; passing false only clears the flag and leaves
			// the old target unused.
			this.forceToPosition = (forceToPosition != null ? (Vector3)forceToPosition : Vector3.zero);
		}
		else 
			useForceToPosition = false;
	}


	/// <summary>
	/// Toggle the contoller and the ragdoll state
	/// </summary>
	public void ToggleRagdollState(bool fixedToAthleteBody = false)
	{	
		// The requested pin only matters when the new state is ragdoll, because SetRagdollStateTo
		// ANDs it with setToRagdoll.
		isRagdoll = !isRagdoll;
		SetRagdollStateTo(isRagdoll, fixedToAthleteBody);
	}



	/// <summary>
	/// Set the state of the transition to ragdoll or not
	/// </summary>
	/// <param name="setToRagdoll"></param>
	/// <param name="fixedToAthleteBody"></param>
	/// <param name="explode"></param>
	public void SetRagdollStateTo(bool setToRagdoll, bool fixedToAthleteBody = false, bool explode = false)
	{ 
		if (ragdollIsDestroyed)
		{
			Debug.Log("<color=red>Ragdoll transition disabled. The ragdoll is Destroyed</color>");
			return;
		}

		isRagdoll = setToRagdoll;
		// Leaving ragdoll always clears fixedToAthlete, which in turn makes FixatePelvisToAthlete
		// remove the pelvis joint.
		fixedToAthlete =  (setToRagdoll && fixedToAthleteBody) ? true : false;

		if (setToRagdoll)
			wasFixedToAthleteOnRagdoll = fixedToAthleteBody;

		// Stops a running blend-back so it cannot later fade the pose or re-enable the player
		// collider and body in the middle of a new switch.
		StopCoroutine ("RagdollTransitionRoutine");

		// save the velocity, to give the ragdolls their momentum
		Vector3 velo = playerRigidbody.velocity;

		// if we are not fixed, then always to go ragdoll
		if (fixedToAthlete) 
			playerRigidbody.isKinematic = false;
		// if we remove the ragdoll, and was not fixed to body
		else if (!setToRagdoll && !wasFixedToAthleteOnRagdoll) 
			playerRigidbody.isKinematic = true;
		else
			playerRigidbody.isKinematic = setToRagdoll;
		
		// Together with the kinematic block above: a pinned ragdoll keeps the player body dynamic
		// and its collider unchanged; a free ragdoll makes it kinematic with the collider off;
		// leaving a free ragdoll keeps it kinematic with the collider still off; leaving a pinned
		// one makes it dynamic with the collider on.
		if (setToRagdoll && !fixedToAthlete)
			playerCollider.enabled = false;
		else if (!setToRagdoll && wasFixedToAthleteOnRagdoll)
			playerCollider.enabled = true;

		FixatePelvisToAthlete(fixedToAthlete);

		// position fixes
		if (setToRagdoll) 
			FixAnimationTransformsOnRagdoll ();
		
		// Colliders are only switched on here; when leaving, they stay on until the coroutine
		// disables them after the blend.
		if (setToRagdoll)
			for (int i = 0;	i < ragdollColliders.Length; i++)
			{
				ragdollColliders[i].enabled = true;
			}

		// run throh the rag doll rigidbodies and set their states corresponding to the character states
		for (int i = 0;	i < ragdollColliders.Length; i++)
		{
			ragdollColliders[i].material = ragdollPhysicMaterial;
		}

		// Every body gets the player velocity read before its kinematic flag changed. On entry
		// each body also gets a random impulse torque in [-100, 100] per axis, drag 0.5 and
		// angular drag 5. On exit the bodies become kinematic with drag 0 and angular drag 0.05.
		for (int i = 0; i < ragdollRigidbodys.Length; i++)
		{
			ragdollRigidbodys[i].isKinematic = !setToRagdoll;
			ragdollRigidbodys[i].velocity = velo;
			if (setToRagdoll)
			{ 
				float forceFactor = 100;
				ragdollRigidbodys[i].AddTorque(new Vector3(Random.Range(-forceFactor,forceFactor),Random.Range(-forceFactor,forceFactor),Random.Range(-forceFactor,forceFactor)), ForceMode.Impulse);
			}
			float drag = (setToRagdoll ? 0.5f : 0.0f);
			ragdollRigidbodys[i].drag = drag;
			float angularDrag = (setToRagdoll ? 5.0f : 0.05f);
			ragdollRigidbodys[i].angularDrag = angularDrag;
		}

		// Projection is on only for a pinned ragdoll, so bodies that stray too far from their
		// joint limits are snapped back while the pelvis is held in place.
		for (int i = 0; i < ragdollCharacterJoints.Length; i++)
			if (setToRagdoll && fixedToAthlete)
				ragdollCharacterJoints[i].enableProjection = true;
			else
				ragdollCharacterJoints[i].enableProjection = false;

		// Animation is off during ragdoll so it does not overwrite the physics pose.
		playerAnimation.enabled = !setToRagdoll;


		// if we are transitioning back to the controller state
		if (!setToRagdoll)
		{ 
			// compensate character collider - distance between representation
			if (!wasFixedToAthleteOnRagdoll)
			{ 
				// After a free ragdoll, moves the root to the pelvis in x and y and offsets the
				// pelvis the opposite way; z is untouched. Y comes from the ground found within 3
				// units down from 1 unit above the pelvis. Example: root (0,0,0), pelvis
				// (2,0.4,0), ground y -0.1 gives adjust (2,-0.1), pelvis set to (0,0.5,0) and root
				// to (2,-0.1,0).
				float adjustX = pelvisTransform.position.x - transform.position.x;
				float adjustY = pelvisTransform.position.y - transform.position.y;
				RaycastHit hit;
				if (Physics.Raycast(pelvisTransform.position + new Vector3(0,1f,0), -Vector3.up, out hit, 3f, groundLayerMask))
					adjustY = hit.point.y - transform.position.y;
				pelvisTransform.position = pelvisTransform.position + new Vector3(-adjustX, -adjustY, 0);
				transform.position = transform.position + new Vector3(adjustX, adjustY, 0);
			}


			// The clip holds whatever local transforms the joints have now, so the Animation
			// starts from the ragdoll pose instead of snapping.
			GenerateRagdollAnimationClip();

			// play the ragdoll pose
			playerAnimation.Play(RagdollPoseAnimationName);

			// get transition to playermodel position
			StartCoroutine("RagdollTransitionRoutine", 0.25f);
		}
	}


	/// <summary>
	/// Makse the ragdoll fall apart
	/// </summary>
	/// <param name="forceFactor"></param>
	public void FallApart(float forceFactor = 1.0f)
	{
		// Enters a free ragdoll before setting the flag, so this call is not blocked but every
		// later one is.
		SetRagdollStateTo(true, false, true);

		ragdollIsDestroyed = true;

		for (int i = 0; i < fallApartCharacterJoints.Length; i++)
		{
			CharacterJoint joint = fallApartCharacterJoints[i];

			SoundOnPhysicsImpact soundOnHit = joint.GetComponent<SoundOnPhysicsImpact>();
			if (soundOnHit)
				soundOnHit.enabled = true;

			// A forceFactor of zero or less skips the impulses. The integer Random.Range excludes
			// its maximum, so forceFactor 2 gives x in -50..48 and y in 60..78.
			if (forceFactor > 0)
			{ 
				Rigidbody jointBody = joint.GetComponent<Rigidbody>();
				if (jointBody)
					jointBody.AddForce(new Vector3(Random.Range(-25, 25) * forceFactor, (Random.Range(30, 40)) * forceFactor, 0), ForceMode.Impulse);
			}

			// Only the CharacterJoint component is destroyed, so the limb keeps its body but is no
			// longer held.
			Destroy(joint);
		}
	}
		

	/// <summary>
	/// Make sure the transfforms that has been doing weird things is reset
	/// </summary>
	void FixAnimationTransformsOnRagdoll()
	{
		// Runs only on entry to ragdoll, before the bodies become dynamic.
		lShoulderAngle.localPosition = shoulderAngleLocalPos; lShoulderAngle.localRotation = Quaternion.identity;
		rShoulderAngle.localPosition = shoulderAngleLocalPos; rShoulderAngle.localRotation = Quaternion.identity;
		lAnkle.localRotation = Quaternion.identity;
		rAnkle.localRotation = Quaternion.identity;
	}



	/// <summary>
	/// This method handles the transision back to the normal model position
	/// </summary>
	/// <param name="lerpDuration"></param>
	/// <returns></returns>
	System.Collections.IEnumerator RagdollTransitionRoutine(float lerpDuration)
	{
		// t grows by deltaTime / lerpDuration; at 60 fps with 0.25 s that is about 0.067 a frame,
		// so roughly 15 frames. SmoothStep clamps t, so an overshoot on the last step gives weight
		// 0. Root rotation eases to identity only while the player body is kinematic, which is the
		// free-ragdoll return.
		Quaternion startRotation 	= transform.rotation;
		Vector3 startPosition 	= transform.position;
		float t = 0;
		while (t <= 1.0f)
		{
			t += Time.deltaTime / lerpDuration;
			playerAnimation[RagdollPoseAnimationName].weight = Mathf.SmoothStep(1.0f, 0, t);

			if (playerRigidbody.isKinematic)
				transform.rotation = Quaternion.Lerp(startRotation, Quaternion.identity, Mathf.SmoothStep(0.0f, 1, t));

			if (useForceToPosition)
				transform.position = Vector3.Lerp(startPosition, forceToPosition, Mathf.SmoothStep(0.0f, 1, t));

			yield return null;
		}

		

		// Runs for both return paths: the pose stops, the ragdoll colliders turn off, and the
		// player collider and dynamic body take over.
		playerAnimation.Stop(RagdollPoseAnimationName);
			
		for (int i = 0;	i < ragdollColliders.Length; i++)
		{
			ragdollColliders[i].enabled = false;
		}

		playerCollider.enabled = true;
		playerRigidbody.isKinematic = false;
	}
		


	/// <summary>
	/// Set the joint for the pelvis
	/// </summary>
	void FixatePelvisToAthlete(bool value)
	{
		// The joint is looked up on each call, so at most one is added. The pelvis is first
		// aligned to the parent's rotation, so the locked angular axes keep that orientation. The
		// anchor is fixed at the parent's origin and the joint never breaks; passing false
		// destroys the joint that was found.
		pelvisConfigurableJoint = pelvisTransform.GetComponent<ConfigurableJoint>();
		if (pelvisConfigurableJoint == null && value)
		{
			pelvisTransform.rotation = pelvisFixedJointParent.rotation;
			pelvisConfigurableJoint = pelvisTransform.gameObject.AddComponent<ConfigurableJoint>();
			pelvisConfigurableJoint.connectedBody = pelvisFixedJointParent;
			pelvisConfigurableJoint.autoConfigureConnectedAnchor = false;
			pelvisConfigurableJoint.connectedAnchor = Vector3.zero;
			pelvisConfigurableJoint.breakForce  = Mathf.Infinity;
			pelvisConfigurableJoint.breakTorque = Mathf.Infinity;
		
			pelvisConfigurableJoint.xMotion = ConfigurableJointMotion.Locked;
			pelvisConfigurableJoint.yMotion = ConfigurableJointMotion.Locked;
			pelvisConfigurableJoint.zMotion = ConfigurableJointMotion.Locked;

			pelvisConfigurableJoint.angularXMotion = ConfigurableJointMotion.Locked;
			pelvisConfigurableJoint.angularYMotion = ConfigurableJointMotion.Locked;
			pelvisConfigurableJoint.angularZMotion = ConfigurableJointMotion.Locked;
			
			pelvisConfigurableJoint.projectionMode = JointProjectionMode.PositionAndRotation;
		}
		else if (!value)
			Destroy(pelvisConfigurableJoint);
	}

		
	/// <summary>
	/// While pinned, a pelvis more than 1 unit from its anchor is moved toward it at max(2, 10 ×
	/// distance) units per second, with its velocity zeroed. For example, a distance of 1.5 gives
	/// 15 units per second.
	/// </summary>
	void Update()
	{
		float distance = Vector3.Distance(pelvisTransform.position, pelvisFixedJointParent.position);
		if (distance > 1f && fixedToAthlete)
		{ 
			pelvisTransform.position = Vector3.MoveTowards(pelvisTransform.position, pelvisFixedJointParent.position, Time.deltaTime * Mathf.Max(2,distance * 10));
			pelvisRigidbody.velocity = Vector3.zero;
		}
		if (ragdollIsDestroyed)
			playerRigidbody.velocity = Vector3.zero;
	}


	#region GENERATE ANIMTION


	// Animation ------------------------------------------------------------------------------------------


	// Generates the ragdoll animation clip
	void GenerateRagdollAnimationClip()
	{
		// The clip is rebuilt on each return, and the previous one is destroyed first. Each joint
		// gets seven constant one-second curves for its position and quaternion parts, and looping
		// holds the pose for as long as the coroutine fades it. Layer 2 lets it override clips on
		// lower layers while its weight is up.
		Destroy(animationClip);
		animationClip = new AnimationClip();

		animationClip.legacy = true;

		float time = 1.0f;
		for (int i = 0; i < animationJoints.Length; i++)
		{ 
			string path = GetGameObjectPath(animationJoints[i]);
			AnimationCurve tmpCurve = new AnimationCurve();
			tmpCurve = AnimationCurve.Linear(0, animationJoints[i].localPosition.x, time, animationJoints[i].localPosition.x);
			animationClip.SetCurve(path, typeof(Transform), "localPosition.x", tmpCurve);

			tmpCurve = AnimationCurve.Linear(0, animationJoints[i].localPosition.y, time, animationJoints[i].localPosition.y);
			animationClip.SetCurve(path, typeof(Transform), "localPosition.y", tmpCurve);

			tmpCurve = AnimationCurve.Linear(0, animationJoints[i].localPosition.z, time, animationJoints[i].localPosition.z);
			animationClip.SetCurve(path, typeof(Transform), "localPosition.z", tmpCurve);


			tmpCurve = AnimationCurve.Linear(0, animationJoints[i].localRotation.x, time, animationJoints[i].localRotation.x);
			animationClip.SetCurve(path, typeof(Transform), "localRotation.x", tmpCurve);

			tmpCurve = AnimationCurve.Linear(0, animationJoints[i].localRotation.y, time, animationJoints[i].localRotation.y);
			animationClip.SetCurve(path, typeof(Transform), "localRotation.y", tmpCurve);

			tmpCurve = AnimationCurve.Linear(0, animationJoints[i].localRotation.z, time, animationJoints[i].localRotation.z);
			animationClip.SetCurve(path, typeof(Transform), "localRotation.z", tmpCurve);

			tmpCurve = AnimationCurve.Linear(0, animationJoints[i].localRotation.w, time, animationJoints[i].localRotation.w);
			animationClip.SetCurve(path, typeof(Transform), "localRotation.w", tmpCurve);

		}	

		animationClip.legacy = true;

		animationClip.name = RagdollPoseAnimationName;
		animationClip.wrapMode = WrapMode.Loop;
		playerAnimation.AddClip(animationClip, RagdollPoseAnimationName);
		playerAnimation[RagdollPoseAnimationName].layer = 2;

	}


	// generates a string of the path
	string GetGameObjectPath(Transform trans)
	{
		// Walks up the parents until the next one is named pelvis or there is none. For example,
		// hand under arm under pelvis gives "pelvis/arm/hand". A transform itself named pelvis,
		// whose parent is not, returns just "pelvis".
		string path = "/" + trans.gameObject.name;
		while (trans.parent != null && trans.parent.name != "pelvis")
		{
			if (trans.name == "pelvis")
			{
				path = string.Empty;
				break;
			}
			trans = trans.parent.gameObject.transform;
			path = "/" + trans.gameObject.name + path;
		}
		return "pelvis" + path;
	}
	#endregion GENERATE ANIMATION
}
