// The "Shooting" scene's part of the event scene set-up: its rules object and the prefabs of its courses.
using UnityEngine;

public static partial class EventScene
{
    static EventRules ShootingRules(GameObject holder)
    {
        TrickShootingRules rules = Rules<TrickShootingRules>(holder, GameController.EventName.Shooting, "Trick Shooting", "Shoot all the targets");
        rules.startPose = EventRules.StartPose.Standing;
        rules.secondaryFocusObject = Scenes.Make("TargetsFocus", holder.transform).transform;
        rules.appearScoreEffect = UnityEngine.Object.FindObjectOfType<AppearScoreEffect>();
        rules.tapIndicator = Text("NextTurnTap", gui, 0f, -2f, "TAP FOR NEXT ROUND").gameObject;
        rules.tapIndicator.SetActive(false);
        rules.goldTargetMaterial = Material();
        rules.targetArtPrefab = Resources.Load<GameObject>("EventObjects/ShootingTargetArt");
        return rules;
    }

    static void RegisterShootingPrefabs()
    {
        Resources.RegisterPrefab("EventObjects/ShootingTargetArt", () =>
        {
            ShootingTargetArt art = Scenes.Make<ShootingTargetArt>("ShootingTargetArt");
            art.targetRenderer = Art("TargetBoard", art.transform);
            return art.gameObject;
        });
        Resources.RegisterPrefab("Courses/Shooting/Shooting1", ShootingCourse);
    }

    // Shooting1: target holders in an arc over the jump (their places are shuffled each run; a target breaks into
    // shards, with no explosion to break its neighbours), an ammo target that reloads the gun, and land mines that
    // end the run where the athlete must not land.
    static GameObject ShootingCourse()
    {
        Course course = Scenes.Make<Course>("Shooting1");
        course.maxX = 14f;
        Vector2[] places = { new Vector2(2f, 6f), new Vector2(5f, 7.5f), new Vector2(8f, 7f), new Vector2(10f, 4f), new Vector2(11f, 1.5f), new Vector2(-2f, 3f) };
        for (int i = 0; i < places.Length; i++)
        {
            ShootingTargetHolder holder = Scenes.Make<ShootingTargetHolder>("TargetHolder" + i, course.transform, places[i]);
            ShootingTarget target = Scenes.Make<ShootingTarget>("Target" + i, holder.transform);
            target.gameObject.AddComponent<Hitable>().explosionId = "";
            target.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.3f);
            target.gameObject.AddComponent<ShootingTargetInstancer>();
            Art("TargetPlaceholder", target.transform);
        }
        AmmoTarget ammo = Scenes.Make<AmmoTarget>("AmmoTarget", course.transform, new Vector3(6f, 4f, 0f));
        Hitable reload = ammo.gameObject.AddComponent<Hitable>();
        reload.explosionId = "";
        reload.scrap = 0;
        ammo.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        ammo.hitParticlSystems = new[] { Scenes.Make<ParticleSystem>("ReloadSparks", ammo.transform) };
        Art("AmmoArt", ammo.transform);
        foreach (float x in new[] { 16f, 18f })
        {
            FailLandMine mine = Scenes.Make<FailLandMine>("LandMine", course.transform, new Vector3(x, 0.2f, 0f));
            mine.force = new Vector3(-2f, 8f, 0f);
            mine.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            Art("MineArt", mine.transform);
        }
        return course.gameObject;
    }
}
