// The "HorizontalBars" scene's part of the event scene set-up: its rules object and the prefabs of its courses.
using UnityEngine;

public static partial class EventScene
{
    // The intro bar stands in the scene above the start, the first bar the athlete reaches; the course holds the rest.
    static EventRules BarsRules(GameObject holder)
    {
        BarsRules rules = Rules<BarsRules>(holder, GameController.EventName.HorizontalBars, "Horizontal Bars", "Shoot to swing and flip");
        rules.scoreAnnouncement = UnityEngine.Object.FindObjectOfType<AppearScoreEffect>();
        rules.introBar = HorizontalBarsBar("IntroBar", holder.transform, 1f, 5f);
        return rules;
    }

    static void RegisterHorizontalBarsPrefabs()
    {
        Resources.RegisterPrefab("Courses/HorizontalBars/HorizontalBars1", HorizontalBarsCourse);
    }

    // HorizontalBars1: two bars, a bumper between them and the mattress to land on.
    static GameObject HorizontalBarsCourse()
    {
        Course course = Scenes.Make<Course>("HorizontalBars1");
        course.maxX = 30f;
        course.defaultQualifyGoal = 50f;
        HorizontalBarsBar("Bar1", course.transform, 8f, 4.5f);
        HorizontalBarsBumper(course.transform, 12f, 8f);
        HorizontalBarsBar("Bar2", course.transform, 15f, 4.5f);
        HorizontalBarsMattress(course.transform, 23f);
        return course.gameObject;
    }

    // A bar across the track on two posts with guy strings: its hang point (a trigger on a kinematic body, which the
    // spring joint hangs on), the two halves that fly off when it breaks, fire and the shadow.
    static HorizontalBar HorizontalBarsBar(string name, Transform parent, float x, float y)
    {
        HorizontalBar bar = Scenes.Make<HorizontalBar>(name, parent, new Vector3(x, y, 0f));
        Transform t = bar.transform;
        bar.gameObject.AddComponent<HorizontalBarSetting>();
        bar.hangPoint = Scenes.Make<HangPoint>("HangPoint", t);
        bar.hangPoint.body = bar.hangPoint.gameObject.AddComponent<Rigidbody>();
        bar.hangPoint.body.isKinematic = true;
        SphereCollider grip = bar.hangPoint.gameObject.AddComponent<SphereCollider>();
        grip.isTrigger = true;
        grip.radius = 0.4f;
        bar.fireParticles = new[] { Scenes.Make<ParticleSystem>("Fire", t) };
        bar.barOnFireRenderer = Art("BarOnFire", t);
        bar.stencilShadow = Scenes.Make("StencilShadow", t).transform;

        BarSetup setup = bar.gameObject.AddComponent<BarSetup>();
        bar.barSetup = setup;
        setup.lineColor = Color.white;
        setup.rootJoint = Scenes.Make("RootJoint", t).transform;
        setup.barMidJoints = new Transform[2];
        setup.barTopJoints = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            float z = i == 0 ? -1.2f : 1.2f;
            setup.barMidJoints[i] = Scenes.Make("MidJoint" + i, setup.rootJoint, new Vector3(0f, 0f, z)).transform;
            setup.barTopJoints[i] = Scenes.Make("TopJoint" + i, setup.barMidJoints[i]).transform;
        }
        setup.barBart1Group = Scenes.Make<Rigidbody>("BarPart1", t, new Vector3(0f, 0f, -0.6f));
        setup.barBart2Group = Scenes.Make<Rigidbody>("BarPart2", t, new Vector3(0f, 0f, 0.6f));
        setup.barBart1Group.isKinematic = setup.barBart2Group.isKinematic = true;
        setup.barStringHolderObject = Scenes.Make("StringHolder", t);
        setup.stringGroundHolderObject = Art("StringGroundHolder", t).gameObject;
        setup.barSkinnedMeshRenderer = Scenes.Make<SkinnedMeshRenderer>("BarArt", t);
        return bar;
    }

    // A round bumper: a solid collider that throws the athlete off and scores once.
    static void HorizontalBarsBumper(Transform parent, float x, float y)
    {
        Bumper bumper = Scenes.Make<Bumper>("Bumper", parent, new Vector3(x, y, 0f));
        bumper.gameObject.AddComponent<SphereCollider>().radius = 0.6f;
        bumper.capObject = Scenes.Make("BumperCap", bumper.transform);
        bumper.ringObject = Scenes.Make("BumperRing", bumper.transform);
        bumper.numberObject = Scenes.Make("BumperNumber", bumper.transform);
        bumper.psSystems = new[] { Scenes.Make<ParticleSystem>("BumperBurst", bumper.transform) };
    }

    // The landing mattress, tagged as ground so landing on it counts: scaled to its size, the base and the soft front
    // and back halves, and the top joints the athlete presses down.
    static void HorizontalBarsMattress(Transform parent, float x)
    {
        BarsMattress mattress = Scenes.Make<BarsMattress>("Mattress", parent, new Vector3(x, 0f, 0f));
        GameObject go = mattress.gameObject;
        go.tag = "Ground";
        go.layer = LayerMask.NameToLayer("Ground");
        go.transform.localScale = new Vector3(8f, 0.8f, 4f);
        BoxCollider baseBox = go.AddComponent<BoxCollider>();
        baseBox.center = new Vector3(0f, 0.5f, 0f);
        mattress.baseCollider = baseBox;
        MattressVisuals visuals = go.AddComponent<MattressVisuals>();
        visuals.frontBoxCollider = go.AddComponent<BoxCollider>();
        visuals.frontBoxCollider.center = new Vector3(0f, 0.5f, -0.25f);
        visuals.frontBoxCollider.size = new Vector3(1f, 1f, 0.5f);
        visuals.backBoxCollider = go.AddComponent<BoxCollider>();
        visuals.backBoxCollider.center = new Vector3(0f, 0.5f, 0.25f);
        visuals.backBoxCollider.size = new Vector3(1f, 1f, 0.5f);
        visuals.joints = new Transform[3];
        for (int i = 0; i < 3; i++)
            visuals.joints[i] = Scenes.Make("MattressJoint" + i, go.transform, new Vector3(-0.3f + 0.3f * i, 1f, 0f)).transform;
        visuals.edgesJoint = Scenes.Make("MattressEdges", go.transform, new Vector3(0f, 1f, 0f)).transform;
    }
}
