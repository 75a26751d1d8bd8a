// The "Diving" scene's part of the event scene set-up: its rules object and the prefabs of its courses.
using UnityEngine;

public static partial class EventScene
{
    static EventRules DivingRules(GameObject holder)
    {
        DivingRules rules = Rules<DivingRules>(holder, GameController.EventName.Diving, "Diving", "Dive into the middle pool");
        rules.startingPoint = Scenes.Make("StartingPoint", holder.transform, new Vector3(0f, 10f, 0f)).transform;
        rules.divingTower = Scenes.Make("DivingTower", holder.transform).transform;
        rules.hangingFlag = Scenes.Make("HangingFlag", rules.divingTower);
        rules.nextObstacleIndicator = NextObstacle();
        return rules;
    }

    static void RegisterDivingPrefabs()
    {
    }
}
