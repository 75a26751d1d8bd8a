/*
 * Serializable record for one championship. The name, flag key and event list come from serialized
 * data. The id, level, medal values and daily-challenge flag are set at runtime and are never
 * serialized. LoadMedals reads the stored per-event medals for both the normal and the reverse
 * course type and derives one championship medal for each type.
 */
using UnityEngine;

[System.Serializable]
public class Championship
{   
    public string screenName;
    public string flag;
    [System.NonSerialized]
    public string id;
    [HideInInspector]
    public int medalsToUnlock;
    public GameController.EventInfo[] events;
   
    [System.NonSerialized]
    public int level;
    [System.NonSerialized]
    public int medalValue;
    [System.NonSerialized]
    public int medalValuePro;
    [System.NonSerialized]
    public bool isDailyChallenge;

    /// <summary>
    /// The normal pass fills medalValue, and the reverse pass fills medalValuePro.
    /// </summary>
    public void LoadMedals()
    {
        LoadMedals(false);
        LoadMedals(true);
    }

    /// <summary>
    /// Each event's loaded value goes into medalValue or medalValueReverse. The championship-level
    /// medal is written only when every event's value is nonzero; otherwise the previous
    /// championship value is left unchanged.
    /// </summary>
    void LoadMedals(bool reverse)
    {
        bool medalEarnedForCourseTypeInChampionship = true;
        int medalValueExtract = 0;
        int eventCount = events.Length;
        for(int i = 0; i < eventCount; i++)
        {
            int medalValueExtract1 = Course.LoadMedalOrAttemptsForEvent(id, i, false, reverse);            

            if(reverse)
            {
                events[i].medalValueReverse = medalValueExtract1;
            }
            else
            {
                events[i].medalValue = medalValueExtract1;
            }

            if(medalValueExtract1 == 0)
            {
                medalEarnedForCourseTypeInChampionship = false;
            }
            medalValueExtract += medalValueExtract1;
        }
        if(medalEarnedForCourseTypeInChampionship)
        {
            int medalEarned=0;
            // Integer division truncates. For example, medals 3, 3 and 2 sum to 8, and 8 / 3 gives
            // 2, so the result is 2. Any average other than 3 or 2 falls through to 1.
            int averageMedal = medalValueExtract / eventCount;
            if(averageMedal == 3)
            {
                medalEarned = 3;
            }
            else if (averageMedal == 2)
            {
                medalEarned = 2;
            }
            else
            {
                medalEarned = 1;
            }

            if(reverse)
            {
                medalValuePro = medalEarned;
            }
            else
            {
                medalValue = medalEarned;
            }
        }
    }
}
