// The "Hurdles" scene's part of the event scene set-up: its rules object (slow motion, the finish line with its arch)
// and the prefab of its course: hurdles, a crate, glass and a balloon up in the air, a hanging saw, a springboard up
// into a cannon, a fan, mines, the slow-motion markers, the pro and standard filters and the pro mode's spawn points.
using System.Linq;
using UnityEngine;

public static partial class EventScene
{
    static EventRules HurdlesRules(GameObject holder)
    {
        RunningRules rules = Rules<RunningRules>(holder, GameController.EventName.Hurdles, "Hurdles", "Shoot to jump the hurdles");
        rules.useTimer = true;
        holder.AddComponent<SlomoModule>();
        rules.finishLine = Scenes.Make("FinishLine", holder.transform, new Vector3(56f, 0f, 0f)).transform;
        SpawnCourseEmblem emblem = Art("FinishArch", rules.finishLine, 0f, 4f).gameObject.AddComponent<SpawnCourseEmblem>();
        emblem.emblemPrefab = Resources.Load<EventEmblem>("EventObjects/EventEmblem");
        emblem.emblemHolder = emblem.transform;
        return rules;
    }

    static void RegisterHurdlesPrefabs()
    {
        Resources.RegisterPrefab("Courses/Hurdles/Hurdles1", HurdlesCourse);
    }

    // Hurdles1, 56 long. Two shots (at x 7 and, in the air, at 18) fly high over it all, through the glass and the
    // balloon (which throws on), past the finish. One shot at 7 lands before the hanging saw, runs under it onto the
    // springboard that throws the athlete into the cannon, and a shot fires it over the second hurdle. A shot at 11 falls
    // into the saw unless a shot in the slow motion throws the athlete back. No shot runs into the first hurdle.
    static GameObject HurdlesCourse()
    {
        Course course = Scenes.Make<Course>("Hurdles1");
        course.maxX = 66f;
        course.defaultQualifyGoal = 30f;
        Transform t = course.transform;
        // The first hurdle stays whole; the second breaks into scrap when shot.
        Obstacle("Hurdle1", t, 14f, 1f);
        HurdlesHurdle("Hurdle2", t, 38f);
        Hitable crate = Art("Crate", t, 24f, 0.5f).gameObject.AddComponent<Hitable>();
        crate.gameObject.AddComponent<BoxCollider>();
        crate.scrap = 3;
        Scenes.Make<ScrapSpawnPoint>("ScrapSpawnPoint", t, new Vector3(24f, 3f, 0f));
        Scenes.Make<ScrapSpawnPoint>("ScrapSpawnPoint2", t, new Vector3(44f, 2f, 0f));

        // Up in the flight over the course: glass that breaks, a balloon that pops and pushes on.
        GlassObject glass = HurdlesBox<GlassObject>("Glass", t, 27.5f, 9f, new Vector3(0.2f, 2.5f, 1f), true);
        GlassObjectVisuals glassArt = glass.gameObject.AddComponent<GlassObjectVisuals>();
        glass.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        glassArt.triggerCollider = HurdlesBox<CollisionCallback>("GlassTrigger", glass.transform, -0.3f, 0f, new Vector3(0.6f, 2.5f, 1f), true).GetComponent<Collider>();
        glassArt.glassGroup = Art("GlassPane", glass.transform).transform;
        glassArt.shardsGroup = Scenes.Make("GlassShards", glass.transform).transform;
        glassArt.shardsRb = new[] { 0.6f, -0.6f }.Select(y => Scenes.Make<Rigidbody>("Shard", glassArt.shardsGroup, new Vector3(0f, y, 0f))).ToArray();
        foreach (Rigidbody shard in glassArt.shardsRb)
        {
            shard.isKinematic = true;
            Art("ShardArt", shard.transform);
        }
        glassArt.shardsGroup.gameObject.SetActive(false);
        glassArt.breakePS = new[] { Scenes.Make<ParticleSystem>("GlassBreak", glass.transform) };
        glassArt.stencilShadow = Art("GlassShadow", t, 27.5f, 0f).gameObject;

        ExplodingBalloon balloon = HurdlesMine<ExplodingBalloon>("Balloon", t, 33.5f, 9f, new Vector3(14f, 5f, 0f));
        balloon.gameObject.AddComponent<StandardModeFilter>();
        balloon.GetComponent<BoxCollider>().size = new Vector3(1f, 1.4f, 1f);
        balloon.balloon = Art("BalloonArt", balloon.transform).transform;
        balloon.balloonRenderer = balloon.balloon.GetComponent<Renderer>();
        balloon.balloonString = Art("BalloonString", balloon.transform, 0f, -1f).transform;
        balloon.popPS = Scenes.Make<ParticleSystem>("Pop", balloon.transform);
        balloon.confettiPS = Scenes.Make<ParticleSystem>("BalloonConfetti", balloon.transform);
        balloon.sparksPS = Scenes.Make<ParticleSystem>("BalloonSparks", balloon.transform);
        balloon.colors = new[] { Color.red, Color.yellow, Color.blue };

        // Past the second hurdle, on the ground: a fan, a deadly mine and a mine that throws on to the finish.
        HurdlesMine<FailLandMine>("FailLandMine", t, 44f, 0.1f, Vector3.up * 5f);
        HurdlesMine<LandMine>("LandMine", t, 49f, 0.1f, new Vector3(10f, 5f, 0f));
        Fan fan = HurdlesBox<Fan>("Fan", t, 41f, 0f, new Vector3(1.5f, 3f, 1f), true);
        fan.GetComponent<BoxCollider>().center = new Vector3(0f, 1.5f, 0f);
        Art("FanArt", fan.transform);

        // The hanging saw, moving and spinning, then the springboard up into the cannon.
        SawBlade saw = Scenes.Make<SawBlade>("Saw", t, new Vector3(32f, 5f, 0f));
        saw.gameObject.AddComponent<FailTrigger>();
        SphereCollider blade = saw.gameObject.AddComponent<SphereCollider>();
        blade.isTrigger = true;
        blade.radius = 1.5f;
        Art("SawArt", saw.transform);
        PingPongMovement mover = saw.gameObject.AddComponent<PingPongMovement>();
        mover.pointB = Vector3.up * 0.5f;
        mover.duration = 3f;
        mover.randomStartPosition = false;
        saw.gameObject.AddComponent<RotationAnimator_RunGun>().speed = Vector3.forward * -360f;
        saw.pathRootJoint = Scenes.Make("SawPath", saw.transform).transform;
        saw.pathEndJoint = Scenes.Make("SawPathEnd", saw.pathRootJoint).transform;
        saw.pathSkinnedMeshRenderer = saw.pathRootJoint.gameObject.AddComponent<SkinnedMeshRenderer>();
        saw.sparksPS = Scenes.Make<ParticleSystem>("SawSparks", saw.transform);

        Springboard spring = HurdlesMine<Springboard>("Springboard", t, 35.5f, 0.1f, new Vector3(2f, 11f, 0f));
        spring.GetComponent<LandMine>().dontDestroy = true;
        spring.animationObject = Anim(Art("Board", spring.transform).gameObject, ("Spring", 0.3f));
        Cannon cannon = HurdlesBox<Cannon>("Cannon", t, 37f, 5f, new Vector3(1f, 1.2f, 1f), true);
        cannon.transform.rotation = Quaternion.Euler(0f, 0f, -45f);
        CannonVisuals cannonArt = cannon.gameObject.AddComponent<CannonVisuals>();
        cannonArt.cannonTransformParent = Art("CannonArt", cannon.transform).transform;
        cannonArt.handleTransform = Art("CannonHandle", cannon.transform).transform;
        cannonArt.cannonSharadsParent = Scenes.Make("CannonShards", cannon.transform).transform;
        cannonArt.shards = new[] { -0.3f, 0.3f }.Select(x => Art("CannonShard", cannonArt.cannonSharadsParent, x, 0f).transform).ToArray();
        cannonArt.shardTargetTransforms = cannonArt.shards.Select(s => Scenes.Make("ShardTarget", cannonArt.cannonSharadsParent, s.localPosition * 6f).transform).ToArray();
        cannonArt.cannonSharadsParent.gameObject.SetActive(false);
        cannonArt.scaleCurve = Curve();

        // Slow motion: forced when falling low towards the deadly mine, none near the finish.
        Scenes.Make<DisableSlomoSaving>("DisableSlomoSaving", t, new Vector3(45f, 0f, 0f)).distance = 12f;
        ForceSlomoSaving force = Scenes.Make<ForceSlomoSaving>("ForceSlomoSaving", t, new Vector3(42f, 0f, 0f));
        force.minHeight = 0.5f;
        force.maxHeight = 3f;

        // Pro mode only: a hurdle that flies ahead of the athlete, slows down and must be jumped.
        HomingHurdle homing = HurdlesHurdle("HomingHurdle", t, 20f).gameObject.AddComponent<HomingHurdle>();
        homing.gameObject.AddComponent<ProModeFilter>();
        homing.introCurve = Curve();
        homing.introLength = 1f;
        homing.introStartDistance = 12f;
        homing.introEndDistance = 8f;

        ConfettiTrigger confetti = Scenes.Make<ConfettiTrigger>("Confetti", t, new Vector3(55f, 0f, 0f));
        confetti.confettiPS = new[] { Scenes.Make<ParticleSystem>("FinishConfetti", confetti.transform) };
        return course.gameObject;
    }

    // A breakable hurdle: the deadly trigger, broken into scrap by a shot or an explosion.
    static FailTrigger HurdlesHurdle(string name, Transform course, float x)
    {
        FailTrigger hurdle = Obstacle(name, course, x, 1f);
        hurdle.gameObject.AddComponent<Hitable>().scrap = 2;
        return hurdle;
    }

    static T HurdlesBox<T>(string name, Transform parent, float x, float y, Vector3 size, bool trigger) where T : Component
    {
        T component = Scenes.Make<T>(name, parent, new Vector3(x, y, 0f));
        BoxCollider box = component.gameObject.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return component;
    }

    // A mine-like trigger throwing the athlete with its force (T is the mine or what comes with it).
    static T HurdlesMine<T>(string name, Transform parent, float x, float y, Vector3 force) where T : Component
    {
        T component = HurdlesBox<T>(name, parent, x, y, new Vector3(0.8f, 0.3f, 1f), true);
        LandMine mine = component.GetComponent<LandMine>();
        if (mine == null)
            mine = component.gameObject.AddComponent<LandMine>();
        mine.force = force;
        return component;
    }
}
