// The "HighJump" scene's part of the event scene set-up: its rules object and the prefabs of its courses.
using UnityEngine;

public static partial class EventScene
{
    static EventRules HighJumpRules(GameObject holder)
    {
        HighJumpRules rules = Rules<HighJumpRules>(holder, GameController.EventName.HighJump, "High Jump", "Shoot over the bar");
        rules.startPose = EventRules.StartPose.Standing;
        rules.gate = Scenes.Make("Gate", holder.transform, new Vector3(10f, 0f, 0f)).transform;
        rules.bar = Scenes.Make("Bar", rules.gate, new Vector3(0f, 2f, 0f)).transform;
        return rules;
    }

    static void RegisterHighJumpPrefabs()
    {
    }
}
