using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of a course prefab. Also stores the medal (0-3) and daily attempt count of every
/// championship event; a negative attempt value marks a cleared daily event.
/// </summary>
public class Course : MonoBehaviour
{
    public float maxX;
    public float defaultQualifyGoal = -1;

    public void Load()
    {
    }

    /// <summary>
    /// Shooting target holders not marked dontRandomizePosition trade places (position and
    /// rotation) in a random order.
    /// </summary>
    public void RandomizeStuff()
    {
        var holders = new List<Transform>();
        foreach (var h in GetComponentsInChildren<ShootingTargetHolder>())
        {
            if (!h.dontRandomizePosition)
            {
                holders.Add(h.transform);
            }
        }
        for (int i = holders.Count - 1; i > 0; i--)
        {
            Transform a = holders[i];
            Transform b = holders[Random.Range(0, i + 1)];
            Vector3 pos = a.position;
            Quaternion rot = a.rotation;
            a.position = b.position;
            a.rotation = b.rotation;
            b.position = pos;
            b.rotation = rot;
        }
    }

    static string Key(bool attempts, string championshipId, int eventIndex, bool reverse)
    {
        return (attempts ? SaveIDs.COURSE_ATTEMPTS_ID : SaveIDs.COURSE_MEDAL_ID) + championshipId + "." + eventIndex + (reverse ? "p" : "");
    }

    /// <summary>
    /// Daily challenges have no pro version, so they always use the normal key. Outside a championship (an event
    /// scene played on its own) the championship id is empty.
    /// </summary>
    static string CurrentKey(bool attempts)
    {
        var gc = SingletonOverScenes<GameController>.instance;
        Championship c = gc.championship;
        return Key(attempts, c != null ? c.id : "", gc.GetCurrentEventIndex(), gc.proMode && c != null && !c.isDailyChallenge);
    }

    public static int LoadMedalOrAttemptsForEvent(string championshipId, int eventIndex, bool attempts = false, bool reverse = false)
    {
        return Saving.GetValue<int>(Key(attempts, championshipId, eventIndex, reverse), 0);
    }

    public static int LoadMedalForCurrentCourse()
    {
        return Saving.GetValue<int>(CurrentKey(false), 0);
    }

    public static void SaveMedalForCurrentCourse(int medal)
    {
        Saving.data.AddValue(CurrentKey(false), medal);
        Saving.Save();
    }

    /// <summary>
    /// A cleared (negative) event keeps its value.
    /// </summary>
    public static void IncreaseAttemptsForCurrent()
    {
        int attempts = Saving.GetValue<int>(CurrentKey(true), 0);
        if (attempts >= 0)
        {
            SaveAttemptsForCurrent(attempts + 1);
        }
    }

    public static void SaveAttemptsForCurrent(int value)
    {
        Saving.data.AddValue(CurrentKey(true), value);
        Saving.Save();
    }
}
