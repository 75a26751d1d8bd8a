/*
 * Runs the in-game event HUD. Show fills in the event name from EventController, then either hands
 * off to the splash or reveals the view after waitTime, and it spawns an emblem either way.
 * StartCourse cancels any pending reveal, plays the exit clip, waits, and slides the UI box down
 * along a curve, shrinking it on narrow screens; it then swaps the event name for the course
 * counter. While that runs, Update flashes the qualify box's alpha. HideHud and ShowHud tween the
 * box off screen and back to its stored height.
 */
using UnityEngine;
using System.Collections;

public class EventPresentation : MonoBehaviour
{

	public bool isShowing { get; private set; }
	public GameObject view;
	public AnimationCurve lerpDownCurve;
	public float downTransitionDuration = 0.5f;

	public float downStartWaitDuration;

	public Animation uiBoxAnimation;
	public TMPro.TextMeshPro eventName;
	public TMPro.TextMeshPro courseCounter;
	public Renderer timerBoxRenderer;
	public Renderer qualifyBoxRenderer;
	public EventEmblem emblemPrefab;
	public Transform emblemHolder;

	bool flashQualifyBox = false;

	[System.NonSerialized]
	public bool showDistanceMeter = true;

	bool downAnimationTriggered = false;

	public EventSplashPresentation splash;
	public Ammo ammoScript;

	float flashValue = 1f;
	float hudYBeforeHide = 0;

	[Header("GUI aspect scale down")]
	public float coruceGuiDownScale = 0.8f;
	public bool hideEmblemOnBottomUi = true;

	/// <summary>
	/// Aspect ratios below 1.5 use the scaled-down GUI: 4:3 (1.33) shrinks, while 16:9 (1.78) does
	/// not.
	/// </summary>
	bool useScaledDownGui()
	{
		if(Camera.main.aspect < 1.5f)
		{
			return true;
		}

		return false;
	}

	void Start()
	{
		if(useScaledDownGui ())
		{
			ammoScript.ScaleDownGui();
		}
	}

	public void Show(bool useSplash, float waitTime = 0f)
	{
		isShowing = true;
		eventName.text = EventController.instance.eventRules.eventName.ToUpper();
		
		if(useSplash)
		{
			splash.gameObject.SetActive (true);
			view.gameObject.SetActive (false);
			splash.Show(eventName.text, EventController.instance.eventRules.eventScene);
		}
		else
		{
			StartCoroutine (ShowRoutine (waitTime));
			splash.Hide ();
		}
		
		// Each Show call instantiates another emblem under emblemHolder; earlier emblems are not
		// removed here.
		ShowCurrentEventIcon ();
	}

	IEnumerator ShowRoutine(float waitTime)
	{
		yield return new WaitForSeconds (waitTime);
		emblemHolder.gameObject.SetActive (true);
		view.gameObject.SetActive (true);
	}

	public void StartCourse()
	{
		// Cancels a pending ShowRoutine, so its delayed activation can't fire after the course has
		// started.
		StopAllCoroutines ();
		view.gameObject.SetActive (true);
		StartCoroutine(CourseStartCoroutine());
	}

	public void HideSplash()
	{
		splash.Hide ();
	}

	public void HideHud()
	{
		// The height is stored so ShowHud can return to it; calling HideHud again before ShowHud
		// overwrites it with the current, possibly already lowered, height.
		hudYBeforeHide = uiBoxAnimation.transform.localPosition.y;
		LeanTween.moveLocalY (uiBoxAnimation.gameObject, -15f, 0.3f).setEaseInCubic ();
	}
	
	public void ShowHud()
	{
		LeanTween.cancel (uiBoxAnimation.gameObject);
		LeanTween.moveLocalY (uiBoxAnimation.gameObject, hudYBeforeHide, 0.3f).setEaseOutCubic ();
	}

	void Update()
	{
		if(flashQualifyBox)
		{
			// PingPong over 0.35 makes the alpha swing between 1 and 0.65, with one full swing
			// taking about 0.12 seconds (2 × 0.35 / 6).
			flashValue = Mathf.PingPong(Time.time * 6f, 0.35f);
			flashValue = 1f - flashValue;
			qualifyBoxRenderer.material.SetFloat("_AlphaFade", flashValue);
		}
		else if(flashValue != 1f)
		{
			// Restores full opacity once after flashing stops; the check above keeps this from
			// setting the material every frame.
			flashValue = 1f;
			qualifyBoxRenderer.material.SetFloat("_AlphaFade", flashValue);
		}
	}

	IEnumerator CourseStartCoroutine()
	{
		flashQualifyBox = true;
		
		uiBoxAnimation.Play ("CourseStartExit");

		downAnimationTriggered = false;
		
		yield return new WaitForSeconds(downStartWaitDuration);
		
		Vector3 startPos = uiBoxAnimation.transform.localPosition;
		Vector3 targetPos = new Vector3(uiBoxAnimation.transform.localPosition.x, -10f, uiBoxAnimation.transform.localPosition.z);

		emblemHolder.gameObject.SetActive(!hideEmblemOnBottomUi);
		
		float t = 0;
		while(t <= 1f)
		{
			// t advances as a fraction of downTransitionDuration; for example, 0.5 s at 60 fps
			// adds about 0.033 per frame. The loop ends only after t passes 1, so the last frame
			// evaluates the curve slightly beyond 1.
			t += Time.deltaTime / downTransitionDuration;
			uiBoxAnimation.transform.localPosition = Vector3.Lerp(startPos, targetPos, lerpDownCurve.Evaluate(t));
			if(useScaledDownGui ())
			{
				uiBoxAnimation.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * coruceGuiDownScale, t);
			}
			
			// Fires once, halfway through the slide, and only when the distance meter is wanted.
			if(!downAnimationTriggered && t >= 0.5f)
			{
				downAnimationTriggered = true;
				
				if(showDistanceMeter)
				{
					uiBoxAnimation.Play ("CourseCounterIn1");
				}
			}
			
			yield return null;
		}
		
		timerBoxRenderer.material.SetFloat("_AlphaFade", 0.5f);
		eventName.transform.gameObject.SetActive(false);
		flashQualifyBox = false;
		courseCounter.transform.gameObject.SetActive(true);
	}

	void ShowCurrentEventIcon()
	{
		var eventEmb = Instantiate(emblemPrefab, emblemHolder);
		eventEmb.ShowCurrentEventIcon (EventController.instance.eventRules.eventScene);
	}

}
