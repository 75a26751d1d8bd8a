/*
 * Popup panel that shows one championship's name, flag, pro indicator and event icons with medals.
 * It opens either from a transform, flying in from that spot and staying put, or attached to a map
 * button; in the attached case, LateUpdate converts the button's main-camera viewport position to
 * the GUI camera every frame. Present fills the icons either from daily-challenge clear status or
 * from normal or pro medal values. Pressing an icon fades out and starts that event through
 * GameController, and CloseButton scales the panel away and deactivates it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

/// <summary>
/// The icon that appears on the championship
/// </summary>
public class ChampionshipPresentation : MonoBehaviour
{
    public TextMeshPro screenName;
    Championship championship;
    public EventIcon[] eventIcons;
    public Animation flagAnimation;
    public Renderer flagRenderer;
    ChampionshipButton followThisButton;
    public Vector3 offsetFromButton;
    float presentTime;
    public bool isPresenting { get; private set;}
    public ScaleAnimator firstTimeScaleAnimator;
    public GameObject firstTimeOverlay;
    public GameObject proIndicator;

    [Header("iOS Gui Scale")]
    //iphone specific canvas
    public Vector2 iPhonePopupBoxScale;
    public Vector2 iPhoneButtonOffset;
    public Transform popupBoxTransform;
    public Transform exitButtonTransform;

    void Start()
    {
        //We use this to check for first game session
        if(Saving.GetValue<int>("a", 0)+ Saving.GetValue<int>("f", 0) == 0)
        {
            // When the saved values "a" and "f" are both zero or absent, only the first event icon
            // stays clickable, and the first-time animator and overlay are shown with the animator
            // moved 0.5 forward.
            eventIcons[1].GetComponent<Collider>().enabled = false; //disable second event button
            eventIcons[2].GetComponent<Collider>().enabled = false; //disable third event button
            firstTimeScaleAnimator.enabled = true;
            firstTimeScaleAnimator.transform.localPosition += Vector3.forward * .5f;
            firstTimeOverlay.SetActive(true);
        }

        // Captured before any PresentThis moves the panel; both open paths later restore this
        // depth.
        defaultZ = transform.localPosition.z;

        var aspectRatio = Camera.main.aspect;
        // For example, 16:9 (about 1.78) uses the alternate scale and offset, while 4:3 (about
        // 1.33) keeps the defaults.
        if(aspectRatio > 1.4f)
        {
            //Adjust for iphone specific canvas
            popupBoxTransform.localScale = new Vector3(iPhonePopupBoxScale.x, iPhonePopupBoxScale.y, popupBoxTransform.localScale.z);
            exitButtonTransform.localPosition = new Vector3(iPhoneButtonOffset.x, iPhoneButtonOffset.y, exitButtonTransform.localPosition.z);
        }
    }

    float defaultZ;
    public void PresentThis(Championship c, Transform fromThis = null)
    {
        // When fromThis is given, the panel starts at that world position, one unit lower in z,
        // and tweens back to the local origin at defaultZ over 0.5 s. Clearing followThisButton
        // stops LateUpdate from overriding this placement.
        transform.localPosition = Vector3.zero;
        championship = c;

        followThisButton = null;
        flagRenderer.material.mainTexture = FlagManager.GetFlagTexture(c.flag);

        LeanTween.cancel(gameObject);
        if(fromThis)
        {            
            Vector3 startPos = fromThis.transform.position;
            startPos.z--;
            transform.position = startPos;
            var destPos = Vector3.zero;
            destPos.z = defaultZ;
            LeanTween.moveLocal(gameObject, destPos, 0.5f).setEaseOutExpo();
        }

        Present();
    }

    public void PresentThis(ChampionshipButton cb)
    {
        championship = cb.championship;
        followThisButton = cb;
        // The texture is copied from the button's own flag renderer instead of being looked up
        // again.
        flagRenderer.material.mainTexture = cb.flagRenderer.material.mainTexture;
        LeanTween.cancel(gameObject);
        Present();
    }

    void Present()
    {
        isPresenting = true;
        presentTime = Time.time;
        transform.localScale = Vector3.zero;

        LeanTween.scale(gameObject, Vector3.one, 0.5f).setEaseOutBack();

        // The clip is rewound so the enter animation replays from the start, and the loop is
        // queued to follow it.
        flagAnimation.Rewind("FlagEnter");
        flagAnimation.Play("FlagEnter");
        flagAnimation.PlayQueued("FlagLoop");
        screenName.text = championship.screenName;

        bool proMode = SingletonOverScenes<GameController>.instance.proMode;
        proIndicator.SetActive(proMode);
        // Any previous pro-indicator tween is cancelled; in pro mode the indicator pops in after a
        // 0.3 s delay.
        LeanTween.cancel(proIndicator);
        if(proMode)
		{
            proIndicator.transform.localScale = Vector3.zero;
            LeanTween.scale(proIndicator, Vector3.one, 0.8f).setEaseOutElastic().setDelay(0.3f);
        }

        //accounts for levels to unlock AND for the daily challenge:
        if(championship.isDailyChallenge)
        {
            int eventCount = championship.events.Length;
            for(int i = 0; i < eventCount; i++)
            {
                // eventIcons must hold at least as many entries as the championship has events.
                // The index set here is what OnPressedEventIcon passes to StartDecathlon.
                eventIcons[i].index = i;
                eventIcons[i].SetEmblem(championship.events[i].eventName);

                int medalExtract = Course.LoadMedalOrAttemptsForEvent(championship.id, i, true);
                // A negative stored value marks the event as cleared; any other value shows it
                // uncleared with no medal.
                if(medalExtract < 0)
                {
                    eventIcons[i].SetAsClear();
                }
                else
                {
                    eventIcons[i].SetMedals(0);
                    eventIcons[i].NotClear();
                }
                eventIcons[i].SetAsDailyChallenge();                
            }
        }
        else
        {
            int eventCount = championship.events.Length;
            for(int i = 0; i < eventCount; i++)
            {
                eventIcons[i].index = i;
                eventIcons[i].SetEmblem(championship.events[i].eventName);

                // Pro mode shows the reverse-course medals.
                int medalValue = proMode ? championship.events[i].medalValueReverse : championship.events[i].medalValue;
                eventIcons[i].SetMedals(medalValue);
                eventIcons[i].NotClear();
            }
        }
            
        gameObject.SetActive(true);
    }

    void LateUpdate()
    {
        if(followThisButton)
        {            
            Vector3 p = Camera.main.WorldToViewportPoint(followThisButton.transform.position);
            // The offset eases in over the first third of a second. For example, 0.1 s after
            // presenting, Clamp01(0.3) applies 30 % of offsetFromButton.
            Vector3 pos = SingletonMonoBehaviour<MapController>.instance.guiCamera.ViewportToWorldPoint(p) + offsetFromButton * Mathf.Clamp01((Time.time - presentTime) * 3f);
            transform.position = pos;
            pos = transform.localPosition;
            // The world position follows the button, but local z is reset to defaultZ.
            pos.z = defaultZ;
            transform.localPosition = pos;
        }
    }

    public void CloseButton()
    {
        isPresenting = false;
        LeanTween.cancel(gameObject);
        LeanTween.scale(gameObject, Vector3.zero, 0.1f).setEaseInCirc().setOnComplete(()=>
        {
            // Deactivation waits for the 0.1 s shrink to finish.
            gameObject.SetActive(false);
        });
    }

    public void OnPressedEventIcon(EventIcon icon)
    {
        // The next championship to unlock is recorded before the fade. The decathlon starts only
        // in the fade-out callback, with the chosen icon's index.
        SingletonOverScenes<GameController>.instance.nextChampionshipToBeUnlocked = SingletonMonoBehaviour<MapController>.instance.GetNextChampionshipToBeUnlocked();
        SingletonMonoBehaviour<FadeTransition>.instance.FadeOut(() => SingletonOverScenes<GameController>.instance.StartDecathlon(championship, icon.index));

        // Music is faded only when a MusicManager instance exists.
        if( SingletonOverScenes<MusicManager>.instance)
            SingletonOverScenes<MusicManager>.instance.FadeOut(0.3f);

        SingletonMonoBehaviour<AudioHub>.instance.Play("startChampionship");
    }

    /// <summary>
    /// Starts the first event, just as pressing the first icon would.
    /// </summary>
    public void StartHighlighted()
    {
        OnPressedEventIcon(eventIcons[0]);
    }

    public void CloseIfFollowingButton()
    {
        // Only a panel attached to a map button is closed; one opened from a transform stays open.
        if(followThisButton)
        {
            followThisButton = null;
            CloseButton();
        }
    }
}
