/*
 * Plays the race start countdown. Begin subscribes to the first athlete's gun and starts a routine
 * that steps the texture sheet through frames 2, 1, 0 and 6 at 0.3 s intervals with sounds. The
 * routine then fires confetti, calls onGo, and after 0.1 s starts the animation for the current
 * state. The first shot sets a fallen frame chosen by state and plays a wave clip for high jump,
 * shooting or diving, or a fall clip otherwise.
 */
using UnityEngine;
using System.Collections;

public class StartSignal : MonoBehaviour
{

	public AnimateTetureSheet animateTetureSheetScript;
	public Animation countdownAnimation;
	public ParticleSystem startPS1;

	public enum State
	{
		DEFAULT,
		round1,
		round2,
	}

	[System.NonSerialized]
	public State state = State.DEFAULT;

	bool hasFallen = false;

	void OnGunFired(Bullet bulltet)
	{
		// hasFallen is not reset anywhere in this class, so only the first shot changes the
		// signal.
		if (!hasFallen)
		{
			hasFallen = true;

			int frame = 9;

			if (state == State.round1) {
				frame = 4; 
			} else if (state == State.round2) {
				frame = 5;
			}
			
			animateTetureSheetScript.SetFrame(frame);

			if(EventController.instance.eventRules.eventScene == GameController.EventName.HighJump
				|| EventController.instance.eventRules.eventScene == GameController.EventName.Shooting
				|| EventController.instance.eventRules.eventScene == GameController.EventName.Diving)
			{
				countdownAnimation.Play("ShootStartWave");
			}
			else
			{
				countdownAnimation.Play("ShootStartFall");
			}
		}
	}


	void Start()
	{
		countdownAnimation.Play ("OffIdle");
	}

	public void Begin(System.Action onGo) {
		// The handler is added on each call, so calling Begin again adds another subscription.
		EventController.instance.athletes [0].gun.OnFired += OnGunFired;

		StartCoroutine (StartSignalRoutine (onGo));
	}

	IEnumerator StartSignalRoutine(System.Action onGo)
	{
		float interval = 0.3f;

		countdownAnimation.Play("Activate");
		AudioHub.instance.Play("counterFold");

		yield return new WaitForSeconds(0.6f);
		animateTetureSheetScript.SetFrame(2);
		AudioHub.instance.Play("countdown");

		yield return new WaitForSeconds(interval);
		animateTetureSheetScript.SetFrame(1);
		AudioHub.instance.Play("countdown");
		
		yield return new WaitForSeconds(interval);
		animateTetureSheetScript.SetFrame(0);
		AudioHub.instance.Play("countdown");
		
		yield return new WaitForSeconds(interval);
		animateTetureSheetScript.SetFrame(6);
		AudioHub.instance.Play("countdownGo");
		AudioHub.instance.Play("startConfetti");

		startPS1.Play();

		onGo();

		yield return new WaitForSeconds(0.1f);

		PlayState(state);
	}

	public void PlayState(State state)
	{
		this.state = state;
		// Any state other than round1 or round2 uses the shoot animation.
		var animation = animateTetureSheetScript.shootAnimation;
		
		if (state == State.round1) {
			animation = animateTetureSheetScript.round1Animation;
		} else if (state == State.round2) {
			animation = animateTetureSheetScript.round2Animation;
		}
		
		animateTetureSheetScript.StartAnimation (animation);
	}

}
