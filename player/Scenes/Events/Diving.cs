// The "Diving" scene's part of the event scene set-up: its rules object and the prefabs of its courses.
using UnityEngine;

public static partial class EventScene
{
    // The tower's platform top is the starting point; the rules raise the tower to the goal height. The platform is
    // not "Ground": touching ground kills the diver.
    static EventRules DivingRules(GameObject holder)
    {
        DivingRules rules = Rules<DivingRules>(holder, GameController.EventName.Diving, "Diving", "Dive into the middle pool");
        rules.startPose = EventRules.StartPose.Standing;
        rules.dailyIsCollectMedalCriteria = true;
        rules.skipGenericIntroTutorial = true;
        // This path matches the gold-criteria prefab registered in RegisterDivingPrefabs, a text
        // object reading "COLLECT 2 MEDALS".
        rules.specialGoldCriteria = Resources.Load<GameObject>("EventObjects/DivingGoldCriteria");
        // Only the ground prefab is loaded here, not an instance, so the rules can place ground
        // pieces between the pools themselves.
        rules.divingGroundPrefab = Resources.Load<Transform>("EventObjects/DivingGround");
        rules.divingTower = Scenes.Make("DivingTower", holder.transform).transform;
        // Because the starting point is a child of the tower, it moves with the tower when the
        // tower is raised.
        rules.startingPoint = Scenes.Make("StartingPoint", rules.divingTower).transform;
        // The platform sits half a unit behind and a quarter below the tower's origin. The
        // collider is added to the art object itself, so the scale set next resizes both.
        BoxCollider platform = Art("TowerPlatform", rules.divingTower, -0.5f, -0.25f).gameObject.AddComponent<BoxCollider>();
        // With the default unit box, this scale gives a solid top 2.5 wide, 0.5 tall and 2 deep.
        platform.transform.localScale = new Vector3(2.5f, 0.5f, 2f);
        rules.hangingFlag = Art("HangingFlag", rules.divingTower, -1.5f, 1.5f).gameObject;
        rules.nextObstacleIndicator = NextObstacle();
        SlomoModule slomo = holder.AddComponent<SlomoModule>();
        slomo.decelerateXOnShoot = true;
        slomo.extraForceWhenShoot = true;
        return rules;
    }

    static void RegisterDivingPrefabs()
    {
        Resources.RegisterPrefab("Courses/Diving/Diving1", DivingCourse);
        Resources.RegisterPrefab("EventObjects/DivingGround", () =>
        {
            GameObject ground = Scenes.Make("DivingGround");
            ground.tag = "Ground";
            ground.layer = LayerMask.NameToLayer("Ground");
            // The box is 5 tall and centred at -2.5, so it spans y -5 to 0. Its top is flush with
            // the object's origin, at the same height as the pool surfaces.
            BoxCollider box = ground.AddComponent<BoxCollider>();
            box.size = new Vector3(1f, 5f, 4f);
            box.center = new Vector3(0f, -2.5f, 0f);
            return ground;
        });
        Resources.RegisterPrefab("EventObjects/DivingGoldCriteria", () => Text("GoldCriteriaText", null, 0f, 0f, "COLLECT 2 MEDALS").gameObject);
    }

    // Diving1: three pools, the middle one the target; medals on the way down, a swinging spike and a floating crate.
    static GameObject DivingCourse()
    {
        Course course = Scenes.Make<Course>("Diving1");
        // The last pool ends at 29 + 3 = 32, so the course runs 8 units past it.
        course.maxX = 40f;
        course.defaultQualifyGoal = 10f;
        // Each pool is 6 wide, so they cover x 6–12, 16–22 and 26–32. This leaves two 4-unit gaps,
        // at 12–16 and 22–26.
        DivingPool(course.transform, 1, 9f, 6f);
        DivingPool(course.transform, 2, 19f, 6f);
        DivingPool(course.transform, 3, 29f, 6f);
        DivingMedal(course.transform, 1, 5f, 7f);
        DivingMedal(course.transform, 2, 11.5f, 13.2f);
        DivingMedal(course.transform, 3, 17f, 3f);
        FailTrigger spikes = Obstacle("Spikes", course.transform, 13f, 1f);
        // This overrides the height given to Obstacle, so the swing starts at y 5, above the gap
        // between the first two pools.
        spikes.transform.localPosition = new Vector3(13f, 5f, 0f);
        PingPongMovement swing = spikes.gameObject.AddComponent<PingPongMovement>();
        swing.pointB = new Vector3(0f, 3f, 0f);
        swing.duration = 3f;
        // The crate sits at x 29, over the third pool's centre and above its surface.
        Hitable crate = Art("FloatingCrate", course.transform, 29f, 1f).gameObject.AddComponent<Hitable>();
        crate.gameObject.AddComponent<BoxCollider>();
        crate.gameObject.AddComponent<Rigidbody>().mass = 0.5f;
        crate.scrap = 2;
        Floating floating = crate.gameObject.AddComponent<Floating>();
        // Floating starts disabled, so the crate does not float from the start.
        floating.enabled = false;
        floating.waterSettings = new Floating.Settings();
        return course.gameObject;
    }

    // A pool: a water trigger as wide as its x scale, its surface at 0; the rules lay ground between pools.
    static Pool DivingPool(Transform parent, int number, float x, float width)
    {
        // The centre is at y -2 and the y scale is 4, so the unit trigger box spans y -4 to 0.
        Pool pool = Scenes.Make<Pool>("Pool" + number, parent, new Vector3(x, -2f, 0f));
        pool.gameObject.layer = LayerMask.NameToLayer("Water");
        pool.transform.localScale = new Vector3(width, 4f, 4f);
        pool.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        pool.waterSettings = new Floating.Settings();
        // A local y of 0.5 times the scale of 4 puts the edge particles 2 above the centre, at the
        // surface.
        pool.poolEdgePS = Scenes.Make<ParticleSystem>("PoolEdge", pool.transform, new Vector3(0f, 0.5f, 0f));
        Art("Water", pool.transform);
        return pool;
    }

    static CollectibleMedal DivingMedal(Transform parent, int number, float x, float y)
    {
        CollectibleMedal medal = Scenes.Make<CollectibleMedal>("Medal" + number, parent, new Vector3(x, y, 0f));
        SphereCollider sphere = medal.gameObject.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = 1f;
        medal.silver = Art("Silver", medal.transform).gameObject;
        medal.gold = Art("Gold", medal.transform).gameObject;
        // Only the silver art shows at the start; gold stays hidden until the medal turns it on.
        medal.gold.SetActive(false);
        medal.sparclePS = Scenes.Make<ParticleSystem>("Sparkle", medal.transform);
        medal.grabPS = new[] { Scenes.Make<ParticleSystem>("Grab", medal.transform) };
        return medal;
    }
}
