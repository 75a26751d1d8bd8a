/*
 * Survives scene loads and holds the active championship plus the index of the event being played
 * in it. StartDecathlon sets the index one below the target, and GotoNextScene advances it.
 * GotoNextScene then loads the scene mapped to that event's name, or returns to the map when the
 * events run out. Loading prefers a SceneTransitioner fade and falls back to SceneManager when
 * none exists. Static helpers let other code ask about championship state without holding a
 * reference, and they return a default when no instance exists.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
 
public class GameController : SingletonOverScenes<GameController>
{
    public enum EventName { Hurdles, HighJump, LongJump, Shooting, HorizontalBars, Diving }
 
    [NonSerialized]
    public Championship championship;
    /// <summary>
    /// StartDecathlon can leave this at eventIndex - 1, even -1, until GotoNextScene increments it.
    /// Read it only after that call.
    /// </summary>
    private int currentEventIndex = 0;
    /// <summary>
    /// Counted up by RetryChosen and reset to 0 by StartDecathlon.
    /// </summary>
    public int retries { get; private set; }
    [NonSerialized]
    public Championship nextChampionshipToBeUnlocked;
    [Serializable]
    public class EventScene
    {
        public EventName eventName;
        public string scene;
    }
    public EventScene[] eventScenes;
    [Serializable]
    public struct EventInfo
    {
        public string course;
        public EventName eventName;
        public float qualification;
        [NonSerialized]
        public int medalValue;
        [NonSerialized]
        public int medalValueReverse;
        public int updatedInVersion;
    }
    [NonSerialized]
    public bool isDecathlon = false;
    [NonSerialized]
    public bool proMode = false;
 
    protected override void OnAwake()
    {
        // Save data is loaded once here, when this controller awakes.
        Saving.Load();
    }
 
    public void GotoNextScene(bool showTutorial = false)
    {
        // The index is advanced before the bounds check. Passing the last event sends the player
        // to the map instead.
        currentEventIndex++;
        // Reloads are reset on every call, including when the call leads back to the map.
        SingletonOverScenes<WeaponManager>.instance.ResetReloads();
        if (currentEventIndex < championship.events.Length)
        {
            // For daily challenges, a -1 from LoadMedalOrAttemptsForEvent for the next event sends
            // the player to the map instead of loading the event.
            if (championship.isDailyChallenge && Course.LoadMedalOrAttemptsForEvent(championship.id, currentEventIndex, true) == -1)
            {
                GoToMap();
                return;
            }
            EventController.introMode = showTutorial ? EventController.IntroMode.Tutorial : EventController.IntroMode.GenericPanning;
            var currentEvent = championship.events[currentEventIndex];
            var currentEventName = currentEvent.eventName;
            // The first eventScene with a matching name is loaded. If none matches, nothing loads,
            // but the index has still moved on.
            for (int i = 0; i < eventScenes.Length; i++)
            {
                var eventScene = eventScenes[i];
                if(eventScene.eventName == currentEventName)
                {
                    if (SceneTransitioner.instance)
                    {
                        SceneTransitioner.instance.FadeOutToScene(eventScene.scene);
                    }
                    else
                    {
                        SceneManager.LoadScene(eventScene.scene);
                    }
                    break;
                }
            }
        }
        else
        {
            GoToMap();
        }
    }
 
    public void StartDecathlon(Championship c = null, int eventIndex = 0)
    {
        // With no championship passed, the one set earlier is reused, so one must already be
        // assigned.
        if (c != null)
        {
            SetChampionship(c);
        }
        isDecathlon = true;
        // Example: eventIndex 2 stores 1 here, and GotoNextScene raises it to 2 before loading
        // that event.
        currentEventIndex = eventIndex - 1;
        retries = 0;
        // The tutorial intro plays when the championship's medalValue is 0 or when starting from
        // the first event.
        GotoNextScene(championship.medalValue == 0 || eventIndex == 0);
    }
 
    public string GetCurrentEventNumbering()
    {
        // One-based for display: index 2 in a championship of 6 events gives "3/6".
        return (currentEventIndex + 1) + "/" + championship.events.Length;
    }
 
    public EventInfo GetCurrentDefinition()
    {
        return championship.events[currentEventIndex];
    }
 
    public static bool IsInChampionship()
    {
        // Unity's object bool check makes this false when no controller exists or it was
        // destroyed.
        return SingletonOverScenes<GameController>.instance && SingletonOverScenes<GameController>.instance.isDecathlon;
    }
 
    private void SetChampionship(Championship c)
    {
        championship = c;
    }
 
    public void GoToMap()
    {
        if (SceneTransitioner.instance)
        {
            SceneTransitioner.instance.FadeOutToScene("Map");
        }
        else
        {
            SceneManager.LoadScene("Map");
        }
        // The crowd leaves its event right after the map load is requested.
        if (SingletonOverScenes<CrowdControl>.instance)
        {
            SingletonOverScenes<CrowdControl>.instance.ExitEvent();
        }
    }
 
    public static void RetryChosen()
    {
        if (SingletonOverScenes<GameController>.instance)
            SingletonOverScenes<GameController>.instance.retries++;
    }
 
    public static float GetLevelModifier()
    {
        if (IsInChampionship())
        {
            // Levels at or below 1 give 0 and level 3 gives 2. Outside a championship it is always
            // 0.
            return Mathf.Max(SingletonOverScenes<GameController>.instance.championship.level - 1, 0);
        }
        return 0;
    }
 
    public bool IsTutorial()
    {
        // Any championship needing zero medals to unlock counts as a tutorial.
        return championship.medalsToUnlock == 0;
    }
 
    public int GetCurrentEventIndex()
    {
        return currentEventIndex;
    }
 
    public void ResetCurrentindex()
    {
        currentEventIndex = 0;
    }
}
