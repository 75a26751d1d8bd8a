// The "HorizontalBars" scene's part of the event scene set-up: its rules object and the prefabs of its courses.
using UnityEngine;

public static partial class EventScene
{
    static EventRules BarsRules(GameObject holder)
    {
        BarsRules rules = Rules<BarsRules>(holder, GameController.EventName.HorizontalBars, "Horizontal Bars", "Shoot to swing and flip");
        rules.scoreAnnouncement = UnityEngine.Object.FindObjectOfType<AppearScoreEffect>();
        return rules;
    }

    static void RegisterHorizontalBarsPrefabs()
    {
    }
}
