// The "Shooting" scene's part of the event scene set-up: its rules object and the prefabs of its courses.
using UnityEngine;

public static partial class EventScene
{
    static EventRules ShootingRules(GameObject holder)
    {
        TrickShootingRules rules = Rules<TrickShootingRules>(holder, GameController.EventName.Shooting, "Trick Shooting", "Shoot the targets");
        rules.secondaryFocusObject = Scenes.Make("TargetsFocus", holder.transform).transform;
        rules.appearScoreEffect = UnityEngine.Object.FindObjectOfType<AppearScoreEffect>();
        rules.tapIndicator = Text("ShootTapIndicator", gui, 0f, -2f, "TAP TO SHOOT").gameObject;
        rules.tapIndicator.SetActive(false);
        rules.goldTargetMaterial = Material();
        return rules;
    }

    static void RegisterShootingPrefabs()
    {
    }
}
