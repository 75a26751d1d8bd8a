/*
 * Runs the level-up flow that medals drive. It loads the saved medal total and the medals not yet
 * counted, and launches one homing medal toward the counter for each uncounted medal. As AddMedal
 * raises the total, it opens a reward window at each level threshold and grants that reward when
 * the window closes. Activate must run before StartCount, because it loads the counts, computes
 * the level bounds and stores the callback that the count-up hands on. Thresholds come from
 * medalCostPerLevel, and rewards[i] belongs to level i + 2.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;
using System;
using TMPro;

public class LevelManager : MonoBehaviour {

    public Renderer medalsIcon;
    public TextMeshPro medalsCounter;
    public TextMeshPro levelsCounter;
    public TextMeshPro rewardText;
    /// <summary>
    /// Counter text color captured in Start; the flash fades both the counter text and the medal
    /// icon back to this color.
    /// </summary>
    Color initUiTextColor;
    public FlashingLoadingBar medalsBar;

    public GameObject window;

    public GameObject backCollider;
    public ShaderColorFadeInOut backColorFade;

    public TextMeshPro levelUpCounter;

    public AnimatedButton okbutton;
    public GameObject scrapIcon;

    public Transform rewardStartGlow, rewardHolder;
    /// <summary>
    /// Instance spawned under rewardHolder for the reward on screen; ShowReward destroys it before
    /// spawning the next one.
    /// </summary>
    GameObject currentReward;

    public PulseAnimator equipIndication;

    /// <summary>
    /// One level's reward. For equipment, the name and model come from the matching loaded
    /// equipment; otherwise rewardMessage and resourceObject are shown. For scrap, rewardMessage is
    /// also parsed as the amount to grant.
    /// </summary>
    [System.Serializable]
    public class Reward
    {
        public Type type;
        public string rewardMessage;

        [Header("Resource to show ")]
        public GameObject resourceObject;

        [Header("If reward is equipment (overrides message and resource)")]
        public int equipmentId;

        /// <summary>
        /// Unity stores serialized enum fields by numeric value, so inserting or reordering members
        /// shifts the reward types already set in the inspector.
        /// </summary>
        public enum Type
        {
            none,
            unlockUsa,
            equipment,
            scrap,
            unlockDailyChallenge,
            unlockAsia,
            unlockEurope,
            gunKit,
            mediterraneanPro,
            northAmericaPro,
            northEuropePro,
            asiaPro,
            unlockSouthAmerica,
            southAmericaPro,
            unlockSoutheast,
            southeastPro,
            unlockAfrica,
            AfricaPro
        }
    };

    /// <summary>
    /// Bundles the counter text and icon so both travel as the single argument that the by-name
    /// StartCoroutine call accepts.
    /// </summary>
    [System.Serializable]
    public class FlashObjectsContainer
    {
        public TextMeshPro text;
        public Renderer icon;
    };

    /// <summary>
    /// rewards[i] is shown and granted on reaching level i + 2, and every level past the end reuses
    /// the last entry.
    /// </summary>
    public Reward[] rewards;

    /// <summary>
    /// Entry n - 1 is the number of medals needed to go from level n to n + 1. Once the level
    /// reaches the array length, the last entry repeats for every further level. The array must not
    /// be empty.
    /// </summary>
    public int[] medalCostPerLevel;
    int medals;

    /// <summary>
    /// Cumulative medal totals at which the current level began and the next one starts, both set
    /// by GetCurrentLevel.
    /// </summary>
    int currentLevelCost;
    int nextLevelCost;
    int maxLevel;

    /// <summary>
    /// Cache for GetRewardUnlockLevel; only types found in rewards are stored.
    /// </summary>
    Dictionary<Reward.Type, int> unlockLevels = new Dictionary<Reward.Type, int>();

    public int level
    {
        get;
        private set;
    }

    public bool hasStarted
    {
        get;
        private set;
    }

    /// <summary>
    /// Saved medals plus uncounted medals, the total at which the count-up ends and is saved.
    /// </summary>
    int targetMedalCount;

    /// <summary>
    /// Level whose reward window was opened most recently. It trails level when several thresholds
    /// pass at once, and OnCloseWindow keeps opening windows until it catches up.
    /// </summary>
    int currentLevelUp;

    /// <summary>
    /// Set by Activate and used by StartCount, so Activate must be called first.
    /// </summary>
    Action medalsAddedCallback;

    static Action<bool> lg;

    private void Start()
    {
        // Captured once, before any flash tints the text, so the flash fades back to the original
        // color.
        initUiTextColor = medalsCounter.color;
    }

    /// <summary>
    /// Shows the stored counts without animating and returns whether the pending medals reach the
    /// next threshold. Example: with 5 saved, 4 uncounted and costs [3, 5, 8], the level is 2 and
    /// the next threshold is 8, so 9 &gt;= 8 returns true.
    /// </summary>
    public bool Activate(Action onMedalsAdded, ChampionshipButton fromThisChampionship = null)
    {
        hasStarted = true;
        medalsAddedCallback = onMedalsAdded;

       
        medals = Saving.GetValue<int>(SaveIDs.MEDALS, 0);
        GetCurrentLevel(medals);
        // The window chain starts from the level already reached, so only newly reached levels get
        // a window.
        currentLevelUp = level;

        int uncounted = Saving.GetValue<int>(SaveIDs.MEDALS_UNCOUNTED, 0);
        targetMedalCount = medals + uncounted;

        levelsCounter.text = level.ToString();

        SetCounters(false);

        bool shouldOpenWindow = targetMedalCount >= nextLevelCost;

        return shouldOpenWindow;
    }

    /// <summary>
    /// Repeats Activate's check on the same stored counts and cancels active touches when a
    /// level-up will open. AddMedal turns touch controls back on once the count reaches its target.
    /// </summary>
    public bool StartCount(ChampionshipButton fromThisChampionship = null)
    {
        bool shouldOpenWindow = targetMedalCount >= nextLevelCost;

        if (shouldOpenWindow)
        {
            TouchControls.instance.CancelAllTouches(true);
        }
        StartCoroutine(CountUpRoutine(medals, targetMedalCount, medalsAddedCallback, fromThisChampionship));
        return shouldOpenWindow;
    }

    /// <summary>
    /// Launches endCount - startCount homing medals, 0.1 s apart after a 0.5 s pause, then invokes
    /// onMedalsAdded. It neither adds medals itself nor waits for the last one to arrive. Example:
    /// counting from 5 to 9 launches four medals and calls back after about 0.9 s.
    /// </summary>
    IEnumerator CountUpRoutine(int startCount, int endCount, Action onMedalsAdded, ChampionshipButton fromThisC)
    {
        yield return new WaitForSeconds(0.5f);

        while (startCount < endCount)
        {
            startCount++;
            MedalHoming medalHoming = ObjectCacher.instance.GetObject<MedalHoming>("MedalHomingMap");
            Camera cam = MapController.instance.guiCamera;
            medalHoming.transform.SetParent(cam.transform);

            // Medals start at the viewport center, or where the championship button appears in the
            // main camera, carried over into the GUI camera's view.
            Vector3 screenPoint = Vector3.one * 0.5f;
            if (fromThisC != null)
            {
                screenPoint = Camera.main.WorldToViewportPoint(fromThisC.transform.position);
            }
            Vector3 pos = cam.ViewportToWorldPoint(screenPoint);
            pos.z = 30f;
            medalHoming.transform.position = pos;
            medalHoming.SetTarget(medalsCounter.transform);
            medalHoming.Activate();
            AudioHub.instance.Play("medalGet");

            yield return new WaitForSeconds(0.1f);
        }

        if (onMedalsAdded != null)
        {
            onMedalsAdded();
        }
    }

	/// <summary>
	/// Opens window after medal count reached setting
	/// </summary>
	void OpenWindow()
    {
        // A visible back collider means a window is already open. The level is then left for
        // OnCloseWindow's chain, since currentLevelUp is not advanced here.
        if (backCollider.activeSelf)
        {
            return;
        }
        MapController.instance.menuState = MapController.MenuState.LevelUp;
        currentLevelUp++;

        // Example: moving from level 1 to 2 makes currentLevelUp 2 and shows rewards[0].
        // OnCloseWindow uses the same formula, so the granted reward matches the shown one.
        int rewardIndex = Mathf.Min(currentLevelUp - 2, maxLevel);
        Reward reward = rewards[rewardIndex];

        ShowReward(reward);

		scrapIcon.SetActive(reward.type == Reward.Type.scrap);

        window.SetActive(true);
        // Cancelling also drops a close tween still moving the window, whose completion would
        // otherwise deactivate this newly opened window. Position and scale are reset because
        // closing slides the window down.
        LeanTween.cancel(window);
        window.transform.localScale = Vector3.zero;
        window.transform.localPosition = Vector3.zero;
        LeanTween.scale(window, Vector3.one, 0.5f).setEaseOutBack();

        backColorFade.Fade(true);
        backCollider.SetActive( true);
        okbutton.Activate();
        levelUpCounter.text = currentLevelUp.ToString();
        Analytics.CustomEvent("levelUp", new Dictionary<string, object>
                {
                  {"level",  currentLevelUp},
                 
                });
        AudioHub.instance.Play("levelUp");
    }

    /// <summary>
    /// Only displays the reward, except equipment, which is equipped and put on the athlete here,
    /// at display time. GiveReward later saves the selection.
    /// </summary>
    void ShowReward(Reward reward)
    {
        if (currentReward)
        {
            Destroy(currentReward);
        }

        // The holder starts hidden and grows in after 0.5 s; the glow behind it starts 0.1 s
        // earlier.
        rewardHolder.localScale = Vector3.zero;

        if ( reward.type == Reward.Type.equipment)
        {   
            EquipmentDataManager equipManager = EquipmentView.instance.equipmentManager;
            EquipmentData[] equipments = equipManager.loadedEquipments;
            foreach (EquipmentData equipment in equipments)
            {
                // Only the first equipment with a matching save id is used. With no match, nothing
                // is spawned and the reward text keeps its previous value.
                if (equipment.saveId == reward.equipmentId )
                {
                    equipManager.EquipThisCategorizedObject(equipment, true);
                    EquipmentView.instance.GiftBought( equipment);
					if (equipment.category == EquipmentData.Category.Outfit) {
						EquipmentView.instance.athleteAppearance.LoadOutfit (equipment.resource);
					} else if (equipment.category == EquipmentData.Category.Head) {
						EquipmentView.instance.athleteAppearance.LoadHead (equipment.resource);
					}

                    GameObject obj  = Resources.Load<GameObject>("Equipment/" + equipment.resource);
                    currentReward = Instantiate(obj, rewardHolder);
                    AthleteOutfitAppearance appearance  = currentReward.gameObject.GetComponent<AthleteOutfitAppearance>();
                    if( appearance != null)
                    {
                        Debug.Log(currentReward.gameObject.name);
                        appearance.LoadOutfit(equipment.resource);
                    }

                    rewardText.text = equipment.name;
                    break;
                }
            }
        }
        else
        {
            if (reward.resourceObject != null)
            {
                currentReward = Instantiate(reward.resourceObject, rewardHolder);
                currentReward.transform.localPosition = Vector3.zero;
            }
            rewardText.text = reward.rewardMessage;

        }

        if (currentReward)
        {
            currentReward.transform.localScale = Vector3.one;
        }

        LeanTween.cancel(rewardHolder.gameObject);
        LeanTween.scale(rewardHolder.gameObject, Vector3.one, 1f).setEaseOutElastic().setDelay(0.5f);

        rewardStartGlow.localScale = Vector3.zero;
        LeanTween.cancel(rewardStartGlow.gameObject);
        LeanTween.scale(rewardStartGlow.gameObject, Vector3.one, 1f).setEaseOutElastic().setDelay(0.4f);
    }
	
    /// <summary>
    /// Shows medals against the next threshold and fills the bar with progress inside the current
    /// level. Example: with costs [3, 5, 8] and 5 medals, the bounds are 3 and 8, so the text reads
    /// 5 / 8 and the bar is (5 - 3) / (8 - 3) = 0.4.
    /// </summary>
    void SetCounters(bool animate)
    {
		medalsCounter.text = "<mspace=0.36>" + medals + " / "  + nextLevelCost + "</mspace>";
        float progressionLevel = (float)(medals - currentLevelCost) / (nextLevelCost - currentLevelCost);
        if (animate)
        {
            medalsBar.Set(progressionLevel);
        }else
        {
            medalsBar.SetWithoutFlash(progressionLevel);
        }
    }

    /// <summary>
    /// Adds one medal to the shown count. On crossing a threshold it recomputes the level bounds
    /// before redrawing, so the bar restarts from the new level.
    /// </summary>
    public void AddMedal()
    {
        medals++;
        SetCounters(true);

        if (medals >= nextLevelCost)
        {
            GetCurrentLevel(medals);
            OpenWindow();
            levelsCounter.text = level.ToString();
            SetCounters(true);
        }

        // Persists only when the shown total equals the target. An unfinished count leaves the
        // uncounted medals saved for the next Activate.
        if (medals == targetMedalCount)
        {

            Saving.data.AddValue(SaveIDs.MEDALS, targetMedalCount);
            Saving.data.AddValue(SaveIDs.MEDALS_UNCOUNTED, 0);
            Saving.Save();

            if (Social.localUser.authenticated)
            {
                // leaderboard
                Social.ReportScore(targetMedalCount, "medals", delegate (bool none) {
                });
            }

            TouchControls.instance.enabled = true;
        }

        // Unity's StopCoroutine by name only stops coroutines started by name, so both calls use
        // the string form; each medal restarts the flash rather than stacking flashes.
        StopCoroutine("FlashTextRoutine");
        FlashObjectsContainer flashObjectsContainer = new FlashObjectsContainer();
        flashObjectsContainer.text = medalsCounter;
        flashObjectsContainer.icon = medalsIcon;

        StartCoroutine("FlashTextRoutine", flashObjectsContainer);
    }

    /// <summary>
    /// Fades from semi-transparent yellow back to the original color. t reaches 1 after 0.4 s of
    /// scaled time, and the extra frame with t just above 1 is clamped by Color.Lerp.
    /// </summary>
    IEnumerator FlashTextRoutine(FlashObjectsContainer flashObjectsContainer)
    {
        float t = 0;

        while (t <= 1)
        {
            t += Time.deltaTime / 0.4f;
            flashObjectsContainer.text.color = Color.Lerp(new Color(1, 1, 0, 0.6f), initUiTextColor, t);
            flashObjectsContainer.icon.material.color = Color.Lerp(new Color(1, 1, 0, 0.6f), initUiTextColor, t);
            yield return null;
        }
    }

    /// <summary>
    /// Grants the reward when its window closes. Both zone-unlock kinds try every zone and zoom to
    /// the latest unlocked one, and the pro kinds pass true to the zoom. Types without a case, such
    /// as none, grant nothing.
    /// </summary>
    void GiveReward(Reward reward)
    {
        switch (reward.type)
        {
            case Reward.Type.mediterraneanPro:
            case Reward.Type.northAmericaPro:
            case Reward.Type.northEuropePro:
            case Reward.Type.asiaPro:
            case Reward.Type.southAmericaPro:
            case Reward.Type.southeastPro:
            case Reward.Type.AfricaPro:
			//for all pro we should unlock all and then zoom top the latest
			MapController.instance.TryUnlockAllZones();
			MapController.instance.ZoomInOnLatestUnlockedZone(true);
			break;
		case Reward.Type.unlockUsa:
		case Reward.Type.unlockAsia:
		case Reward.Type.unlockEurope:
		case Reward.Type.unlockSouthAmerica:
		case Reward.Type.unlockSoutheast:
		case Reward.Type.unlockAfrica:
			MapController.instance.TryUnlockAllZones();
			MapController.instance.ZoomInOnLatestUnlockedZone();
			break;
		case Reward.Type.equipment:
            equipIndication.PlayFromStart();
            Saving.data.AddValue(SaveIDs.NEW_INDICATION, 1);
            Saving.data.AddValue(SaveIDs.SELECTED_EQUIPMENT, reward.equipmentId);
            EquipmentView.instance.UpdateNewIndication();
            Saving.Save();
                break;
            case Reward.Type.scrap:
                int scrapToGive;
                // Example: a rewardMessage of 120 grants 120 scrap, while text that does not parse
                // as an integer grants 50 instead.
                if (!int.TryParse(reward.rewardMessage, out scrapToGive))
                {
                    scrapToGive = 50;
                    Debug.LogWarning("Reward message for scrap level up reward was incorrectly set. Defaulting to " + scrapToGive);
                }

                MapController.instance.AddScrap(scrapToGive);
                break;
            case Reward.Type.unlockDailyChallenge:
                DailyChallenge.instance.Unlock();
                break;
            case Reward.Type.gunKit:
                // Consumable counts are stored under the consumable prefix followed by the item
                // id, here 41.
                int count = Saving.GetValue<int>( SaveIDs.CONSUMABLE_COUNT_ID + 41, 0 );
                count++;
                Saving.data.AddValue(SaveIDs.CONSUMABLE_COUNT_ID + 41, count);
                EquipmentView.instance.UpdateConsumable(41);
                Saving.Save();
                break;
        }   
    }

    /// <summary>
    /// Walks the cumulative thresholds until one exceeds the medal count, giving level 1 or more
    /// for any count of zero or more. It also sets maxLevel, which the reward index formulas need.
    /// Each cost must be positive. Example: costs [3, 5, 8] with 12 medals step through thresholds
    /// 3, 8 and 16, giving level 3 with bounds 8 and 16.
    /// </summary>
    void GetCurrentLevel(int medalsInCounter)
    {
        maxLevel =  rewards.Length - 1;
        level = 0;
        nextLevelCost = 0;
        currentLevelCost = 0;

        int levelcostArraylength = medalCostPerLevel.Length;
        int lastLevelCost = medalCostPerLevel[levelcostArraylength - 1];
        while ( medalsInCounter >= nextLevelCost)
        {
            currentLevelCost = nextLevelCost;
            level++;
            nextLevelCost += (level >= levelcostArraylength) ? lastLevelCost : medalCostPerLevel[level - 1];
        }
    }

    /// <summary>
    /// Grants the shown reward, slides the window away, and reopens for the next level while
    /// currentLevelUp is below level. The back collider is switched off first because OpenWindow
    /// refuses to open while it is active.
    /// </summary>
    public void OnCloseWindow()
    {
        int rewardIndex = Mathf.Min(currentLevelUp - 2, maxLevel);
        GiveReward(rewards[rewardIndex]);
        LeanTween.cancel(window);
        LeanTween.moveY(window, -20, 0.4f).setEaseInCirc().setOnComplete(delegate()
        {
            window.SetActive(false);
        });

        backCollider.SetActive( false);
        backColorFade.Fade(false);


        MapController.instance.menuState = MapController.MenuState.Main;

        if (currentLevelUp < level)
        {
            OpenWindow();
        }
    }

    /// <summary>
    /// Types absent from rewards count as locked.
    /// </summary>
    public bool IsRewardUnlocked(Reward.Type unlockRewardType)
    {
        int unlockLevel = GetRewardUnlockLevel(unlockRewardType);

        if (unlockLevel < 0)
        {
            return false;
        }

        return level >= unlockLevel;
    }

    /// <summary>
    /// The first rewards entry of that type decides, so a reward at index 3 unlocks at level 5.
    /// Unknown types are not cached, so each lookup scans again and logs a warning.
    /// </summary>
    public int GetRewardUnlockLevel(Reward.Type unlockRewardType)
    {
        if (unlockLevels.ContainsKey(unlockRewardType))
        {
            return unlockLevels[unlockRewardType];
        }

        //iterate over the check control rewards
        for (int i = 0; i < rewards.Length; ++i)
        {
            if (rewards[i].type == unlockRewardType)
            {
                //add two levels since we need to subtract 1 for the zero index, and add 1 again since we start the count with 1
                int rewardLevel = i + 2;

                unlockLevels.Add(unlockRewardType, rewardLevel);
                return rewardLevel;
            }
        }

        Debug.LogWarning(unlockRewardType + " is not set in level manager");

        return -1;
    }

    /// <summary>
    /// Maps each equipment id in rewards to the level that grants it, built fresh on every call.
    /// Dictionary.Add throws if two equipment rewards share an id.
    /// </summary>
    public Dictionary<int, int> GetUnlockableEquipments()
    {
        Dictionary<int, int> unlockLevels = new Dictionary<int, int>();
        //iterate over the check control rewards
        for (int i = 0; i < rewards.Length; ++i)
        {
            if (rewards[i].type == Reward.Type.equipment)
            {
                //add two levels since we need to subtract 1 for the zero index, and add 1 again since we start the count with 1
                int unlockLevel = i + 2;
                unlockLevels.Add(rewards[i].equipmentId, unlockLevel);
            }
        }
        return unlockLevels;
    }
}
