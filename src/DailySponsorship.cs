/*
 * Runs a timed sponsorship reward on the map. A side button opens a window that counts up a scrap
 * reward scaled by the player's level. Collecting it, or watching a rewarded video for double,
 * pays the scrap through MapController and locks the button until a saved time passes. GetTimeLeft
 * works out the lock by comparing a binary DateTime stored under key "g" with local time, and it
 * also fills hours, min and the timer text; SetState then greys or restores the button. Opening,
 * closing and paying out each set MapController.menuState, which Update reads to route the escape
 * key.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class DailySponsorship : MonoBehaviour
{
    /// <summary>
    /// Sponsor identifiers. Each one is also a logo file name under Resources/SponsorshipLogos, and
    /// the current one is stored under key "h".
    /// </summary>
    public const string LIKE = "LIKE";
    public const string PURRMA = "PURRMA";
    public const string BEEROOK = "BEEROOK";

    public ColorAnimator buttonColorAnimator;
    public GameObject window;
    public GameObject backCollider;
    public ShaderColorFadeInOut backColorFade;
    public TextMeshPro currentLevel;
    public TextMeshPro scrapAmount;
    public TextMeshPro timeLeftText;
    public GameObject timerGroup;

    /// <summary>
    /// Set when the window opens; the count-up, collect and video payouts all read it.
    /// </summary>
    int sponsorshipAmount;
    public SideButton button;
    bool isLocked = false;
    /// <summary>
    /// Filled by GetTimeLeft and reused by the locked message in OnOpenButtonPressed.
    /// </summary>
    int hours, min;

    public AnimatedButton collectButton;
    public AnimatedButton doubleButton;
    public ButtonGreyer doubleGreyer;

    public Renderer sponsorLogoRenderer;

    public GameObject sponsorLogoObject;

    /// <summary>
    /// The collect button's scene x, captured in Start so RemoveAds can put it back after centering
    /// it.
    /// </summary>
    float collectButtonDefaultX;

    IEnumerator Start()
    {
        window.SetActive(false);
        collectButtonDefaultX = collectButton.transform.localPosition.x;
        // The layout x is read before this wait, and the lock check runs only once the first frame
        // has finished.
        yield return new WaitForEndOfFrame();
        int timeLeft = GetTimeLeft();
        isLocked = timeLeft > 0;
        SetState(isLocked);
    }

    void RemoveAds()
    {
        // When the value under "e"+40 is 2, the double button is hidden and collect is centered at
        // x = 0; otherwise double is shown and collect returns to its stored x.
        bool removeAds = Saving.GetValue<int>("e" + 40, 0) == 2;
        if (removeAds)
        {
            doubleButton.gameObject.SetActive(false);
        }
        else
        {
            doubleButton.Activate(0);
        }
        Vector3 buttonPos = collectButton.transform.localPosition;
        buttonPos.x = removeAds ? 0f : collectButtonDefaultX;
        collectButton.transform.localPosition = buttonPos;
    }

    public void OnOpenButtonPressed()
    {
        // While locked, the only response is a message with the hours and minutes from the last
        // GetTimeLeft call.
        if (isLocked)
        {
            SingletonMonoBehaviour<MessageBox>.instance.ShowMessage("下一次赞助: \n".ToUpper() + hours + "小时 " + min + "分");
            return;
        }

        SingletonMonoBehaviour<MapController>.instance.championshipPresentation.CloseButton();
        SingletonMonoBehaviour<MessageBox>.instance.Hide();
        window.SetActive(true);
        LeanTween.cancel(window);

        window.transform.localScale = Vector3.zero;
        window.transform.localPosition = Vector3.zero;
        LeanTween.scale(window, Vector3.one, 0.5f).setEaseOutBack();

        backCollider.SetActive(true);
        backColorFade.Fade(true);

        int level = SingletonMonoBehaviour<MapController>.instance.levelManager.level;
        // The reward grows by 3 per level from 48: level 1 gives 48, and level 5 gives 48 + 4 × 3
        // = 60, which becomes 120 through the video.
        sponsorshipAmount = 48 + (level - 1) * 3;

        collectButton.Activate(0f);

        RemoveAds();

        SetText(0, level);

        string sponsor = Saving.data.GetValue<string>("h", LIKE);
        Texture tex = Resources.Load<Texture>("SponsorshipLogos/" + sponsor);
        sponsorLogoRenderer.material.mainTexture = tex;
        sponsorLogoObject.SetActive(true);
        // The logo starts flattened on Y and pops to full size after a 0.2 s delay, overlapping
        // the 0.5 s window scale.
        sponsorLogoObject.transform.localScale = new Vector3(1f, 0f, 1f);
        LeanTween.cancel(sponsorLogoObject);
        LeanTween.scale(sponsorLogoObject, Vector3.one, 0.4f).setEaseOutBack().setDelay(0.2f);

        // Stops a count-up left from an earlier open, so two routines never write the same text.
        StopAllCoroutines();
        StartCoroutine(CountUpRoutine(level));

        doubleGreyer.SetGrey(!ShowHeyZap.IsIncentivizedAvailable(), true);

        SingletonMonoBehaviour<MapController>.instance.menuState = MapController.MenuState.Sponsorship;
    }

    /// <summary>
    /// Adds one per 0.01 s wait, so a reward of 60 takes at least 60 frames to count, and it ends
    /// exactly on sponsorshipAmount.
    /// </summary>
    IEnumerator CountUpRoutine(int level)
    {
        int scrap = 0;
        while (scrap < sponsorshipAmount)
        {
            scrap++;
            SetText(scrap, level);
            yield return new WaitForSeconds(0.01f);
        }
    }

    public void OnCloseButton()
    {
        LeanTween.cancel(window);
        // The window slides down before it is deactivated, while the backdrop and menu state
        // change at once.
        LeanTween.moveY(window, -20f, 0.4f).setEaseInCirc().setOnComplete(delegate 
        {
            window.SetActive(false);
        });

        backCollider.SetActive(false);
        backColorFade.Fade(false);

        SingletonMonoBehaviour<MapController>.instance.menuState = MapController.MenuState.Main;
    }

    void SetText(int scrap, int level)
    {
        currentLevel.text = "Lv. " + level;
        scrapAmount.text = "x " + scrap;
    }

    public void OnCollectButton()
    {
        // Locked immediately, so the open button refuses a second claim.
        isLocked = true;
        DealOutSponsorship(sponsorshipAmount);

    }

    public void OnMovieButton()
    {
        ShowHeyZap.ShowIncentivizedVideo(OnAdFinished);

        string eventName = "sponsorAdClicked";
        Dictionary<string, object> eventParam = new Dictionary<string, object>();
        eventParam.Add("sponsorshipAmount", sponsorshipAmount);
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventParam);
    }

    /// <summary>
    /// A successful video pays twice the amount; a failed one only logs and leaves the window open.
    /// </summary>
    void OnAdFinished(bool success)
    {
        if (success)
        {
            DealOutSponsorship(sponsorshipAmount * 2);
        }
        else
        {
            Debug.Log("Rewarded video did not succeed");
        }
    }

    void DealOutSponsorship(int amount)
    {
        LeanTween.cancel(window);
        // Scrap is added only when the 0.15 s shrink completes, passing a 1.05 animation delay to
        // AddScrap.
        LeanTween.scale(window, Vector3.zero, 0.15f).setEaseInCirc().setOnComplete(delegate
        {
            SingletonMonoBehaviour<MapController>.instance.AddScrap(amount, 1.05f);
            window.SetActive(false);
        });

        backCollider.SetActive(false);
        backColorFade.Fade(false);

        SingletonMonoBehaviour<MapController>.instance.menuState = MapController.MenuState.Main;
        SetupNext();
    }

    void SetupNext()
    {
        AddNewToNotifications();
        // The return value is ignored; the call only refreshes hours, min and the timer text.
        GetTimeLeft();
        SetState(true);
    }

    /// <summary>
    /// Picks a random sponsor, and if it matches the stored one takes the next in the array, so the
    /// new one always differs. For example, with BEEROOK stored and index 1 drawn, index 2 gives
    /// PURRMA.
    /// </summary>
    public static void AddNewToNotifications()
    {
        string[] sponsors = { LIKE, BEEROOK, PURRMA };
        int index = UnityEngine.Random.Range(0, sponsors.Length);
        string n = sponsors[index];
        string current = Saving.data.GetValue<string>("h", "0");
        if (n == current)
        {
            index = (index + 1) % sponsors.Length;
            n = sponsors[index];
        }

        Saving.data.AddValue("h", n);
        Notifications_RunGunIntegration.CreateNew(silentNotification: true);
    }

    /// <summary>
    /// The parameter is true while the cooldown runs.
    /// </summary>
    void SetState(bool timeLeft)
    {
        isLocked = timeLeft;

        if (timeLeft)
        {
            buttonColorAnimator.enabled = false;
            buttonColorAnimator.SetColor(Color.gray);
            timeLeftText.gameObject.SetActive(true);
            button.SetLockedStatus(true);
        }
        else
        {
            buttonColorAnimator.enabled = true;
            button.SetLockedStatus(false);
        }
    }

    int GetTimeLeft()
    {
        long temp;
        // A missing or unparsable value leaves temp at 0, which gives DateTime.MinValue and a
        // large negative result, meaning unlocked.
        long.TryParse(Saving.data.GetValue<string>("g", "0"), out temp);
        System.DateTime oldTime = System.DateTime.FromBinary(temp);
        System.DateTime now = System.DateTime.Now;
        // Rounded up to whole minutes: 90.2 minutes left gives 91, shown as 1:31. A time already
        // passed gives zero or less.
        int timeLeft = Mathf.CeilToInt((float)oldTime.Subtract(now).TotalMinutes);

        hours = timeLeft / 60;
        min = timeLeft % 60;

        string tl = string.Format("{0}:{1:00}", hours, min);
        timeLeftText.text = tl;
        return timeLeft;
    }

    void OnApplicationPause(bool paused)
    {
        // On resume the cooldown is checked again, since it may have expired while paused.
        if (!paused)
        {
            SetState(GetTimeLeft() > 0);
        }
    }

    void Update()
    {
        // Escape closes this window only while Sponsorship is the active menu state.
        if (SingletonMonoBehaviour<MapController>.instance.menuState == MapController.MenuState.Sponsorship)
        {
            if (Input.GetKeyDown("escape"))
            {
                OnCloseButton();
            }
        }
    }
}
