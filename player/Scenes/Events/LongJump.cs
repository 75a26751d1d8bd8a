// The "LongJump" scene's part of the event scene set-up: its rules object and the prefabs of its courses.
using UnityEngine;

public static partial class EventScene
{
    static EventRules LongJumpRules(GameObject holder)
    {
        TripleJumpRules rules = Rules<TripleJumpRules>(holder, GameController.EventName.LongJump, "Long Jump", "Jump as far as you can");
        rules.startBoard = Scenes.Make("StartBoard", holder.transform, new Vector3(8f, 0f, 0f)).transform;
        rules.nextObstacleIndicator = NextObstacle();
        return rules;
    }

    static void RegisterLongJumpPrefabs()
    {
    }
}
