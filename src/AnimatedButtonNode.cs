/*
 * Drives a touch button's look and sound from its base class's input callbacks. A finger down
 * plays PressDown and the down sound, a release on the button plays PressConfirm, and a cancel
 * rewinds to Release with the up sound. On first enable, the art group is reparented under the
 * animation's button_joint so it follows that joint. Every enable then hides the art, waits
 * appearDelay, shows it and plays Init.
 */
using UnityEngine;
using System.Collections;

public class AnimatedButtonNode : NorreTo.Button
{
	public Animation buttonAnimationNode;
	public Transform ArtGroup;

	/// <summary>
	/// Guards the one-time reparenting, so enabling the object again does not move the art a second
	/// time.
	/// </summary>
	bool setupDone = false;

	public float appearDelay = 0;

	public string buttonDownSound = "buttonDown";
	public string buttonUpSound = "buttonUp";
	
	void OnEnable()
	{
		if(!setupDone)
		{
			setupDone = true;
			if(ArtGroup != null)
			{
				Transform joint = buttonAnimationNode.transform.Find ("button_joint");
				ArtGroup.parent = joint;
			}
			else
			{
				Debug.Log ("<color=red>No art group on button!!</color>");
			}
		}

		// Stopping first means a quick disable and enable restarts the appearance from the
		// beginning, rather than leaving two routines toggling the art.
		StopAllCoroutines ();
		StartCoroutine (DelayedAppearanceRoutine ());
	}

	IEnumerator DelayedAppearanceRoutine()
	{
		buttonAnimationNode.Rewind("Init");
		if(ArtGroup != null)
			ArtGroup.gameObject.SetActive (false);
		yield return new WaitForSeconds (appearDelay);
		if(ArtGroup != null)
			ArtGroup.gameObject.SetActive (true);
		buttonAnimationNode.Play("Init");
	}
	
	public override void FingerDown (Vector2 screenPosition, Vector3 worldPosition)
	{
		base.FingerDown (screenPosition, worldPosition);
		ButtonDown ();
	}

	/// <summary>
	/// This adds nothing to the base call; the confirm animation and sound come from
	/// FingerUpOnButton instead.
	/// </summary>
	public override void FingerUp ()
	{
		base.FingerUp ();
	}

	protected override void FingerUpOnButton ()
	{
		base.FingerUpOnButton ();
		ButtonPressed ();
	}

	public override void FingerCancel ()
	{
		base.FingerCancel ();
		ButtonUp ();
	}
	
	public void Reset()
	{
		buttonAnimationNode.Rewind ("Release");
		buttonAnimationNode.Play ("Release");
	}
	
	public void ButtonDown()
	{
		buttonAnimationNode.Rewind ("PressDown");
		buttonAnimationNode.Play ("PressDown");

		if(!string.IsNullOrEmpty(buttonDownSound))
		{
			AudioHub.instance.Play(buttonDownSound);
		}
	}
	
	public void ButtonUp()
	{
		Reset ();

		if(!string.IsNullOrEmpty(buttonUpSound))
		{
			AudioHub.instance.Play(buttonUpSound);
		}
	}
	
	/// <summary>
	/// PressConfirmDisappear replaces PressConfirm when disappearOnPress is true, and both play
	/// buttonUpSound, the same sound ButtonUp uses.
	/// </summary>
	public void ButtonPressed(bool disappearOnPress = false)
	{
		string animName = "PressConfirm";
		if (disappearOnPress) {
			animName = "PressConfirmDisappear";
		}
		
		buttonAnimationNode.Rewind (animName);
		buttonAnimationNode.Play (animName);

		if(!string.IsNullOrEmpty(buttonUpSound))
		{
			AudioHub.instance.Play(buttonUpSound);
		}
	}
}
