/*
 * Runs the championship map scene. Awake loads medals and scrap from Saving, and Start initializes
 * every MapZone under championshipsHolder. Start then replays the return from a championship
 * recorded by CameFromHere and UnlockThis: it zooms out, animates an unlock and starts the level
 * manager's count. Other map UI goes through this class: AddScrap saves and animates scrap, and
 * ClickedChampionship keeps a single selected button. menuState, which windows such as
 * DailySponsorship also write, decides what Update closes on the escape key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

public class MapController : SingletonMonoBehaviour<MapController>
{
    public LevelManager levelManager;
    public TMPro.TextMeshPro scrapCounter;
    /// <summary>
    /// In-memory copies of saved keys "a" and "b"; scrap is read from the save again in AddScrap
    /// and OnBoughtGift.
    /// </summary>
    int medals, scrap;
    public ChampionshipPresentation championshipPresentation;
    public string[] levelRoman;
    public Transform leastLevelIndicator;
    public AnimationCurve zoomOutCurve;
    MapZone[] zones;

    public Transform scrapTarget;
    public Transform championshipsHolder;
    public ChampionshipDefinitions championshipDefinitions;
    public ChampionshipButton championshipButtonPrefab;
    public EventEmblem eventEmblemPrefab;
    public MapScrolling mapScrolling;
    public Camera guiCamera;
    /// <summary>
    /// Set by CameFromHere and UnlockThis. Start reads them once to choose between the
    /// return-from-championship path and a plain opening, so they only matter if set before Start.
    /// </summary>
    MapZone cameFromThisZone;
    ChampionshipButton cameFromThisButton;
    ChampionshipButton unlockThis;
    ChampionshipButton selectedChampionshipButton;
    public GameObject championshipPathPrefab;
    public ScrapResultsMap scrapResults;
    public MapZoneHighlightHandler mapZoneHighlightHandlerScript;
    public EquipmentView equipView;
    public GameObject dailyChallengeButton;
    public GameObject sponsorshipButton;
    public PlayerMapIndicator playerMapIndicator;

    public Gun[] freeTryWeapons;

    public ProModeSwitch proModeSwitch;
    public MenuState menuState;

    static System.Action OnLoadComplete;

    public enum MenuState
    {
        Main,
        Sponsorship,
        LevelUp,
        Equip
    }

    protected override void OnAwake()
    {
        // Loads the save if nothing has loaded it yet, so the reads below have data.
        if (Saving.data == null)
        {
            Saving.Load();
        }
        medals = Saving.data.GetValue<int>("a", 0);
        scrap = Saving.data.GetValue<int>("b", 0);
        equipView.Load();
    }

    void Start()
    {
        championshipDefinitions.SetIds();
        scrapCounter.text = scrap + "/" + GiftView.GIFT_COST;

        championshipPresentation.gameObject.SetActive(false);
        zones = championshipsHolder.GetComponentsInChildren<MapZone>();
        List<int> indexes = new List<int>();

        // The result says whether a new level was reached, and it suppresses the plain zoom-out
        // below.
        bool newLevel = levelManager.Activate(OnMedalsAdded, cameFromThisButton);

        for (int i = 0, l = zones.Length; i < l; i++)
        {
            MapZone z = zones[i];
            z.Init();

            // Each zone should have a unique, non-negative data index. Problems are only logged,
            // and every index, even a negative one, is still added to the list.
            if (z.zoneDataIndex < 0) Debug.LogWarning("Zone data index not set!");
            else if(indexes.Contains(z.zoneDataIndex)) Debug.LogError("Duplicate zone data index!");
            indexes.Add(z.zoneDataIndex);
        }

        proModeSwitch.SetAvailable(cameFromThisZone, false);

        if (cameFromThisZone)
        {
            selectedChampionshipButton = cameFromThisButton;
            // The last argument is true only when neither a level-up nor an unlock follows.
            mapScrolling.ZoomOutFromThis(cameFromThisZone, cameFromThisButton, !newLevel && !unlockThis);
            if (unlockThis)
            {
                StartCoroutine(UnlockRoutine());
            }
            else
            {
                levelManager.StartCount(cameFromThisButton);
            }
        }
        else
        {
            // With no return zone, the unlock is applied at once with no animation.
            if (unlockThis)
            {
                unlockThis.isUnlocked = true;
                unlockThis.SetLockStatus(false, false);
            }

            levelManager.StartCount(null);

            if(SingletonOverScenes<GameController>.instance.championship != null && SingletonOverScenes<GameController>.instance.championship.isDailyChallenge)
            {
                SingletonMonoBehaviour<DailyChallenge>.instance.PresentCurrent();
            }

            playerMapIndicator.MoveTo(GetLatestUnlockedZone());
        }

        // Clears the pending unlock on the cross-scene GameController so it is not applied again.
        SingletonOverScenes<GameController>.instance.nextChampionshipToBeUnlocked = null;

        // When the earlier Activate left hasStarted false, the level manager is activated again
        // with no source button.
        if (!levelManager.hasStarted)
        {
            levelManager.Activate(OnMedalsAdded, null);
        }

        // With no medals, the daily challenge and sponsorship buttons are hidden, and each
        // free-try weapon's "n"-prefixed save key is set to 1.
        if (medals <= 0)
        {
            dailyChallengeButton.SetActive(false);
            sponsorshipButton.SetActive(false);

            int i = 1;
            foreach (Gun u in freeTryWeapons)
            {
                Saving.data.AddValue("n" + System.Array.Find(WeaponManager.instance.weapons, w => w.weaponResource == u.name).equipmentSaveId, i);
            }
            Saving.Save();
        }

        // Flag "o" makes the analytics event fire only once, the first time the last zone found
        // under championshipsHolder is cleared.
        int toldThem = Saving.GetValue<int>("o", 0);
        if(toldThem == 0 && zones[zones.Length - 1].isCleared)
        {
            Saving.data.AddValue("o", 1);
            Saving.Save();

            Analytics.CustomEvent("allCoursesCleared");
        }

        StartCoroutine(StartMusicAfterUnlockSequences());
    }

    IEnumerator StartMusicAfterUnlockSequences()
    {
        // Polls every frame until touch controls are enabled and the level manager window is
        // hidden.
        while(SingletonMonoBehaviour<TouchControls>.instance.enabled == false || levelManager.window.activeSelf == true)
        {
            yield return null;
        }

        SingletonOverScenes<MusicManager>.instance.PlayMap();
    }

    /// <summary>
    /// A timed unlock sequence with 3.2 s of waits in total (0.5 + 0.7 + 1 + 1). Touches are
    /// cancelled, then the sound plays, the camera and indicator move, and the flag unlocks. Touch
    /// is enabled again, and only after that does the level count start.
    /// </summary>
    IEnumerator UnlockRoutine()
    {
        SingletonMonoBehaviour<TouchControls>.instance.CancelAllTouches();
        yield return new WaitForSeconds(0.5f);
        SingletonMonoBehaviour<AudioHub>.instance.Play("unlockChampionship", 0f);
        yield return new WaitForSeconds(0.7f);
        mapScrolling.FocusOnThis(unlockThis);
        playerMapIndicator.MoveTo(unlockThis, false);
        yield return new WaitForSeconds(1f);
        unlockThis.isUnlocked = true;
        unlockThis.SetLockStatus(true, SingletonOverScenes<GameController>.instance.proMode);
        unlockThis.UnlockButtonPath();
        SingletonMonoBehaviour<AudioHub>.instance.Play("unlockChampionshipFlag", 0f);
        yield return new WaitForSeconds(1f);
        SingletonMonoBehaviour<TouchControls>.instance.enabled = true;
        levelManager.StartCount(cameFromThisButton);
    }



    void OnMedalsAdded()
    {
        Debug.Log("medals were added");
    }

    void OnBoughtGift(EquipmentData data)
    {
        // Takes the saved total instead of subtracting the gift cost locally.
        scrap = Saving.data.GetValue<int>("b", 0);
        scrapCounter.text = scrap + "/" + GiftView.GIFT_COST;
    }

    public int GetMedals()
    {
        return medals;
    }

    public void MenuButton()
    {
        // Zooms out of a zone first; only when already zoomed out does it fade and load the menu
        // scene.
        if (!mapScrolling.TryZoomOut())
        {
            SingletonMonoBehaviour<FadeTransition>.instance.FadeOut(delegate { SceneManager.LoadScene("menu"); });
        }
        else
        {
            proModeSwitch.SetAvailable(false, true);

        }
    }

    public void CameFromHere(MapZone zone, ChampionshipButton b)
    {
        cameFromThisZone = zone;
        cameFromThisButton = b;
        playerMapIndicator.MoveTo(b, false);
    }

    public void AddScrap(int amount, float animDelay = 0f)
    {
        // Starts from the saved total, falling back to the cached value when nothing is saved.
        scrap = Saving.GetValue<int>("b", scrap);
        scrap += amount;
        Saving.data.AddValue("b", scrap);
        Saving.Save();
        scrapResults.CountUp(scrap - amount, amount, animDelay);
        // The number of flying pieces is amount / 5 clamped to 10–20. For example, 48 gives 9,
        // raised to 10; 96 gives 19; 150 gives 30, capped at 20.
        int count = Mathf.Clamp(amount / 5, 10, 20);
        for (int i = 0; i < count; i++)
        {
            // Pooled pieces are parented to the GUI camera and placed 20 units in front of it.
            ScrapHoming s = SingletonMonoBehaviour<ObjectCacher>.instance.GetObject<ScrapHoming>("ScrapHomingMap");
            s.transform.SetParent(SingletonMonoBehaviour<MapController>.instance.guiCamera.transform);
            s.SetIdleTime(0.4f, 0.6f);
            s.transform.localPosition = Vector3.forward * 20f;
            s.Activate();
        }

        SingletonMonoBehaviour<AudioHub>.instance.Play("scrapSpawnMap", 0);
    }

    /// <summary>
    /// Null when no zone is selected on the map.
    /// </summary>
    public Championship GetNextChampionshipToBeUnlocked()
    {
        if (mapScrolling.selectedZone != null)
        {
            return mapScrolling.selectedZone.GetNextToBeUnlocked();
        }
        return null;
    }

    public void UnlockThis(ChampionshipButton button)
    {
        unlockThis = button;
    }

    public void ClickedChampionship(ChampionshipButton button)
    {
        // Keeps only one button selected by deselecting the previous one first.
        if (selectedChampionshipButton != null)
        {
            selectedChampionshipButton.SetSelectionState(false);
        }
        selectedChampionshipButton = button;
        selectedChampionshipButton.SetSelectionState(true);
        mapScrolling.ClickedChampionship(button);
        playerMapIndicator.MoveTo(button, false);
    }

    public void TryUnlockAllZones()
    {
        for (int i = 0; i < zones.Length; i++)
        {
            zones[i].TryUnlock();
        }
    }

    public void ZoomInOnLatestUnlockedZone(bool pro = false)
    {
        MapZone latestUnlocked = GetLatestUnlockedZone(pro);
        mapScrolling.TryZoomOut();
        playerMapIndicator.MoveTo(latestUnlocked);
        mapScrolling.IntroZoom();
    }

    /// <summary>
    /// Walks the zones with the third and fourth swapped and keeps the last match: unlocked, or
    /// pro-unlocked when pro is true. It returns null if none match, and it needs at least four
    /// zones. For example, with zones 0, 1 and 3 unlocked, the order 0, 1, 3, 2 gives zone 3,
    /// unless zone 2 is also unlocked.
    /// </summary>
    MapZone GetLatestUnlockedZone(bool pro = false)
    {
        MapZone out_MapZone = null;
        int count = zones.Length;
        int[] order = new int[count];
        for (int i = 0; i < count; i++)
        {
            order[i] = i;
        }
        order[2] = 3;
        order[3] = 2;
        for (int j = 0; j < count; j++)
        {
            MapZone zone = zones[order[j]];
            if (pro)
            {
                if (zone.proUnlocked)
                {
                    out_MapZone = zone;
                }
            }
            else if (!zone.isLocked)
            {
                out_MapZone = zone;
            }
        }
        return out_MapZone;
    }

    public void SetProMode()
    {
        // Re-applies the selected zone's lock states for the current pro mode. A locked button is
        // replaced by the zone's latest unlocked one, the view moves there and the presentation
        // closes. A presentation still open then shows the chosen button.
        if (mapScrolling.selectedZone)
        {
            mapScrolling.selectedZone.SetLockStatuses(SingletonOverScenes<GameController>.instance.proMode);
            mapScrolling.selectedZone.SetActivated(true, true);
            ChampionshipButton toPresentNext = selectedChampionshipButton;
            if (toPresentNext == null)
            {
                // Falls back to the button the player indicator currently targets.
                toPresentNext = playerMapIndicator.currentTarget.GetComponent<ChampionshipButton>();
            }
            if (toPresentNext != null && !toPresentNext.isUnlocked)
            {
                toPresentNext = mapScrolling.selectedZone.GetLatestUnlockedButton();
                playerMapIndicator.MoveTo(toPresentNext, false);
                mapScrolling.FocusOnThis(toPresentNext);
                championshipPresentation.CloseButton();
            }
            if (championshipPresentation.isPresenting)
            {
                championshipPresentation.PresentThis(toPresentNext);
                toPresentNext.SetSelectionState(true);
            }
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // In Main, an open gift view swallows escape; otherwise an open presentation closes,
            // or MenuButton zooms out or leaves. Sponsorship is handled by
            // DailySponsorship.Update, and LevelUp only closes while touch is enabled.
            if (menuState == MenuState.Main)
            {
                if (scrapResults.IsGiftViewOpen())
                {
                    return;
                }

                if (championshipPresentation.isPresenting)
                {
                    championshipPresentation.CloseButton();
                }
                else
                {
                    MenuButton();
                }
            }
            else if (menuState == MenuState.Equip)
            {
                equipView.Close();
            }
            else if (menuState == MenuState.LevelUp && SingletonMonoBehaviour<TouchControls>.instance.enabled)
            {
                levelManager.OnCloseWindow();
            }
        }
    }
}
