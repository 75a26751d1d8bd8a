using UnityEngine;
using TMPro;
/// <summary>
/// Builds and presents a daily challenge: a championship of three distinct events picked at random
/// from all listed championships except the first, with the generator seeded from a date so the
/// same date always yields the same set. The cached championship, seed, cleared flag and day offset
/// are static, so they outlive this component. GetChampionship rebuilds the set whenever the
/// date-derived seed changes. Start waits for the frame end so MapController's level manager
/// exists, then either runs Init or shows the unlock level on the side button. Init and
/// UpdateStatus then show either the challenge or a countdown to midnight once it is cleared.
/// </summary>
public class DailyChallenge : SingletonMonoBehaviour<DailyChallenge>
{
    static Championship championship;
    static int seed = 0;
    static bool wasCleared;
    static int daysAhead;

    bool isLocked;
    public SideButton button;
    int hours = 0;
    int min = 0;

    System.Collections.IEnumerator Start()
    {
        //Wait for map to instantiate levelManager
        yield return new WaitForEndOfFrame();
        // If the reward is not unlocked, the button shows the unlock level as "Lv. " plus the
        // number and stays locked.
        if(SingletonMonoBehaviour<MapController>.instance.levelManager.IsRewardUnlocked(LevelManager.Reward.Type.unlockDailyChallenge))
        {
            Init();
        }
        else
        {
            isLocked = true;
            var unlockLevel = SingletonMonoBehaviour<MapController>.instance.levelManager.GetRewardUnlockLevel(LevelManager.Reward.Type.unlockDailyChallenge);
            button.timeText.text = "Lv. " + unlockLevel;
            button.SetLockedStatus(true);
        }
    }

    void Init()
    {
        //Did the player clear the daily?
        var c = GetChampionship();
        // The challenge counts as cleared only when every event's stored value is negative; the
        // first value of zero or above ends the scan.
        bool allCleared = true;
        for(int i = 0, count = c.events.Length; i < count; i++)
        {
            int score = Course.LoadMedalOrAttemptsForEvent(c.id, i, true);
            if( score >= 0    )
            {
                allCleared = false;
                break;
            }
        }

        // wasCleared keeps the notification from being created more than once per seed. It resets
        // when GetChampionship builds a new set.
        if(allCleared && !wasCleared)
        {
            wasCleared = true;
            Notifications_RunGunIntegration.CreateNew(false);
        }

        UpdateStatus();
    }

    public void OnUnlockNextDayPressed()
    {
        ShowHeyZap.ShowIncentivizedVideo(OnAdFinished);
    }

    void OnAdFinished(bool success)
    {
        if(success)
        {
            // daysAhead has no upper bound. Each successful video moves the seed one more day
            // forward, so Init rebuilds the set and resets the cleared flag.
            daysAhead++;
            Init();
        }
    }

    public void OnButtonPressed()
    {
        if(!isLocked)
        {
            PresentCurrent();
            button.TurnOffAttentionIndicator();
            if(wasCleared)
            {
                // hours and min hold the values from the last UpdateStatus call.
                SingletonMonoBehaviour<MessageBox>.instance.ShowMessage(("Tomorrow's challenge available in: \n").ToUpper() + hours + "h " + min + "min", Vector3.up  * -4.5f);
            }
        }
        else
        {
            SingletonMonoBehaviour<MessageBox>.instance.ShowMessage("每日挑战解锁 达到关卡 ".ToUpper() + SingletonMonoBehaviour<MapController>.instance.levelManager.GetRewardUnlockLevel(LevelManager.Reward.Type.unlockDailyChallenge));
        }
    }

    public void PresentCurrent()
    {
        SingletonMonoBehaviour<MapController>.instance.championshipPresentation.PresentThis(GetChampionship(), button.transform);
    }

    static Championship GetChampionship()
    {
        int currentSeed = TodaysSeed(daysAhead);
        // A seed of 0 means no set has been built yet. A changed seed means the date or the day
        // offset moved.
        if(championship == null || seed == 0 || currentSeed != seed)
        {
            wasCleared = false;
            seed = currentSeed;
            // Reseeding Unity's global generator makes the picks below repeatable for a given
            // seed, and it also fixes the sequence of any later Random calls.
            UnityEngine.Random.InitState(seed);

            if(!SingletonMonoBehaviour<MapController>.instance)
            {
                Debug.Log("Daily challenge should be inited on map screen");
            }
                
            Championship[] c = SingletonMonoBehaviour<MapController>.instance.championshipDefinitions.GetAllChampionships();
            System.Collections.Generic.List<GameController.EventInfo> eventLinearList = new System.Collections.Generic.List<GameController.EventInfo>();

            for(int i = 1, count = c.Length; i < count; i++)//Championship 0 is a dummy one
            {
                var events = c[i].events;
                foreach(var e in events)
                {
                    eventLinearList.Add(e);
                }
            }

            // Removing each picked entry keeps the three events distinct. The list therefore needs
            // at least three events.
            int eventCount = 3;
            championship = new Championship();
            championship.events = new GameController.EventInfo[eventCount];
            championship.id = seed.ToString();
            // The name is the date daysAhead days from now, with the full month name and day. The
            // seed comes from TodaysSeed, which adds one more day.
            championship.screenName = System.DateTime.Now.AddDays(daysAhead).ToString("MMMM d");
            championship.isDailyChallenge = true;

            for(int i = 0; i < eventCount; i++)
            {
                int index = UnityEngine.Random.Range(0, eventLinearList.Count);
                championship.events[i] = eventLinearList[index];
                eventLinearList.RemoveAt(index);
            }
        }        
        return championship;
    }

    static int TodaysSeed(int plusDays = 0)
    {        
        // The date used is the current date plus 1 + plusDays days, so each day offset gives a
        // different seed.
        var tomorrow = System.DateTime.Now.AddDays(1 + plusDays);
        // Date digits join as year, month, day: 2 March of year 2030 gives 2030 × 10000 + 300 + 2
        // = 20300302.
        int currentSeed = tomorrow.Year * 10000 + tomorrow.Month * 100 + tomorrow.Day;
        return currentSeed;
    }

    /// <summary>
    /// Logs offsets for testCount consecutive seeds. For each event i, the offset is
    /// levelsPerCourse × ((i + seed) % eventCount) + seed % levelsPerCourse. For example, with
    /// eventCount 3, levelCount 30 and seed 4, event 0 gives 10 × 1 + 4 = 14. The offsets are
    /// printed in order, in groups of eventCount, and then sorted.
    /// </summary>
    void TestLevelCycling(int eventCount, int levelCount, int testCount)
    {
        //Test the seed
        System.Collections.Generic.List<int> checkEventList = new System.Collections.Generic.List<int>();
        for(int testSeed = 0; testSeed < testCount; testSeed++)
        {
            int currentSeed = seed + testSeed;//Not really important if the seed is perfect

            int levelsPerCourse = levelCount / eventCount;
            for(int i = 0; i < eventCount; i++)
            {
                int shiftedEventIndex = (i + currentSeed) % eventCount;
                int rangeSkip = levelsPerCourse * shiftedEventIndex;
                rangeSkip += currentSeed % levelsPerCourse;
                checkEventList.Add(rangeSkip);
            }
        }
        string t = string.Empty;//This is only for easier debug
        for(int i = 0; i < checkEventList.Count; i++)
        {
            t += checkEventList[i].ToString() + ", ";
            // A separator follows every eventCount entries, so each seed's group stands apart.
            if(i % eventCount == eventCount-1)
                t += "  |  ";
        }
        Debug.Log(t);

        t = string.Empty;
        checkEventList.Sort();
        for(int i = 0; i < checkEventList.Count; i++)
        {
            t += checkEventList[i].ToString() + ", ";
        }
        Debug.Log(t);
    }

    public void Unlock()
    {
        // The lock is cleared before Init, so UpdateStatus shows the button unlocked unless
        // today's challenge is already cleared.
        isLocked = false;
        Init();
    }

    void UpdateStatus()
    {
        if(wasCleared)
        {
            // The countdown runs to the next midnight. For example, at 22:15 there are 105 minutes
            // left, giving hours 1 and min 45, shown as "1:45". The cast truncates the minutes
            // before the division.
            System.DateTime now = System.DateTime.Now;
            System.DateTime tomorrow = now.AddDays(1);
            tomorrow = tomorrow.Date;
            System.TimeSpan spanToWait = tomorrow - now;
            var totalMinutes = spanToWait.TotalMinutes;
            hours = (int)totalMinutes/60;
            min = (int)totalMinutes%60;
            var t = string.Format("{0}:{1:00}",hours,min);
            button.timeText.text = t;
            // A cleared challenge keeps the button locked and shows the countdown in place of the
            // challenge.
            button.SetLockedStatus(true);
        }
        else
        {
            button.SetLockedStatus(isLocked);
        }
    }

    //Silly but works just fine and it is better than always display the time as actual time
    void OnApplicationFocus(bool hasFocus)
    {
        if(hasFocus)
        {
            GetChampionship();//If the day changed since last launch, will rebuilt the seed and stuff
            // The countdown text changes only here and in Init, so it refreshes when the app
            // regains focus.
            UpdateStatus();
        }
    }
}
