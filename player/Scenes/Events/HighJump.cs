// The "HighJump" scene's part of the event scene set-up: its rules object, the gate with its bar, and the prefabs of its courses.
using UnityEngine;

public static partial class EventScene
{
    const float HighJumpGateX = 10f;

    static EventRules HighJumpRules(GameObject holder)
    {
        HighJumpRules rules = Rules<HighJumpRules>(holder, GameController.EventName.HighJump, "High Jump", "Shoot over the bar");
        rules.startPose = EventRules.StartPose.Standing;
        rules.specialGoldCriteria = Resources.Load<GameObject>("EventObjects/HighJumpGoldCriteria");
        HighJumpGate gate = Scenes.Make<HighJumpGate>("Gate", holder.transform, new Vector3(HighJumpGateX, 0f, 0f));
        rules.gate = gate.transform;

        // The bar rests asleep between the poles: a touch wakes it and it falls, which the rules see as knocked off. It is on
        // the athlete's layer, so only the athlete's own body knocks it, not bullets, nor the ragdoll limbs (which the
        // stand-in's joints do not hold to the body).
        Renderer bar = Art("Bar", gate.transform, 0f, 2f);
        bar.gameObject.layer = PlayerLayer;
        rules.bar = gate.barTransform = bar.transform;
        gate.barMeshFilter = bar.GetComponent<MeshFilter>();
        bar.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.06f, 0.06f, 3.6f);
        Rigidbody body = bar.gameObject.AddComponent<Rigidbody>();
        body.mass = 0.5f;
        body.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        body.Sleep();

        gate.poleTopJoints = new Transform[2];
        gate.poleMiddleJoints = new Transform[2];
        gate.poleBoxColliders = new BoxCollider[2];
        gate.poleSkinnedMeshRenderers = new SkinnedMeshRenderer[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject pole = Scenes.Make(i == 0 ? "PoleNear" : "PoleFar", gate.transform, new Vector3(0f, 0f, i == 0 ? -2f : 2f));
            gate.poleBoxColliders[i] = pole.AddComponent<BoxCollider>();
            gate.poleBoxColliders[i].size = new Vector3(0.1f, 2.25f, 0.1f);
            gate.poleSkinnedMeshRenderers[i] = pole.AddComponent<SkinnedMeshRenderer>();
            gate.poleMiddleJoints[i] = Scenes.Make("PoleMiddle", pole.transform, new Vector3(0f, 1f, 0f)).transform;
            gate.poleTopJoints[i] = Scenes.Make("PoleTop", pole.transform, new Vector3(0f, 2f, 0f)).transform;
        }
        return rules;
    }

    static void RegisterHighJumpPrefabs()
    {
        Resources.RegisterPrefab("Courses/HighJump/HighJump1", HighJumpCourse);
        Resources.RegisterPrefab("EventObjects/HighJumpGoldCriteria", () => Text("GoldCriteriaText", null, 0f, 0f, "LAND ON THE MATTRESS").gameObject);
    }

    // HighJump1: the mattress behind the bar, a scrap medal floating above the bar and spawn points before and above it,
    // all kept at their height over the bar when the gate raises it.
    static GameObject HighJumpCourse()
    {
        Course course = Scenes.Make<Course>("HighJump1");
        course.maxX = HighJumpGateX + 4f;
        course.defaultQualifyGoal = 2f;

        MattressVisuals mattress = Scenes.Make<MattressVisuals>("Mattress", course.transform, new Vector3(HighJumpGateX + 2.5f, 0f, 0f));
        mattress.transform.localScale = new Vector3(4f, 0.6f, 4f);
        mattress.gameObject.AddComponent<BarsMattress>().baseCollider = HighJumpMattressPart(mattress.transform, "MattressBase", 0f, 1f);
        mattress.frontBoxCollider = HighJumpMattressPart(mattress.transform, "MattressFront", -0.25f, 0.5f);
        mattress.backBoxCollider = HighJumpMattressPart(mattress.transform, "MattressBack", 0.25f, 0.5f);
        mattress.joints = new Transform[3];
        for (int i = 0; i < 3; i++)
            mattress.joints[i] = Scenes.Make("MattressJoint" + i, mattress.transform, new Vector3(-0.33f + 0.33f * i, 1f, 0f)).transform;
        mattress.edgesJoint = Scenes.Make("MattressEdges", mattress.transform, new Vector3(0f, 1f, 0f)).transform;

        FollowHighJumpHeight medal = Art("ScrapMedal", course.transform, HighJumpGateX, 3.5f).gameObject.AddComponent<FollowHighJumpHeight>();
        BoxCollider medalBox = medal.gameObject.AddComponent<BoxCollider>();
        medalBox.isTrigger = true;
        Hitable scrap = medal.gameObject.AddComponent<Hitable>();
        scrap.scrap = 3;
        scrap.explosionId = "";
        medal.gameObject.AddComponent<PingPongMovement>().pointB = new Vector3(0f, 0.5f, 0f);

        FollowHighJumpHeight points = Scenes.Make<FollowHighJumpHeight>("SpawnPoints", course.transform, new Vector3(HighJumpGateX, 2f, 0f));
        Scenes.Make<ScrapSpawnPoint>("ScrapSpawnPoint", points.transform, new Vector3(-4f, 3f, 0f));
        Scenes.Make<ScrapSpawnPoint>("ScrapSpawnPoint", points.transform, new Vector3(0f, 4.5f, 0f));
        return course.gameObject;
    }

    static BoxCollider HighJumpMattressPart(Transform mattress, string name, float x, float width)
    {
        GameObject part = Scenes.Make(name, mattress);
        part.tag = "Ground";
        BoxCollider box = part.AddComponent<BoxCollider>();
        box.size = new Vector3(width, 1f, 1f);
        box.center = new Vector3(x, 0.5f, 0f);
        return box;
    }
}
