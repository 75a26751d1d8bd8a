// The "sandbox" scene: the ragdoll-running test scene. GalnefenBuildTrack lays the track tiles and sizes the ground,
// GalnefenPlayer runs a ragdoll runner by keys (A pushes right, W/E toggle the ragdoll, D ragdolls) and GalnefenCamera
// follows it. The runner is a plain ragdoll body with the run animations, no event athlete.
using System.Linq;
using UnityEngine;

/// <summary>
/// The runner lives on layer 9 and its ragdoll bones on layer 10.
/// </summary>
public static class SandboxScene
{
    const int PlayerLayer = 9, RagdollLayer = 10;

    public static void Build()
    {
        // Bone colliders never collide with the runner's box or with each other.
        Physics.IgnoreLayerCollision(RagdollLayer, PlayerLayer);
        Physics.IgnoreLayerCollision(RagdollLayer, RagdollLayer);

        // The track starts at x -4 and is turned 90 degrees about y. It is tagged "Ground" and put
        // on the layer named "Ground", which is the layer the ragdoll's groundLayerMask uses.
        GalnefenBuildTrack track = Scenes.Make<GalnefenBuildTrack>("Track", null, new Vector3(-4f, 0f, 0f));
        track.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        track.tag = "Ground";
        track.gameObject.layer = LayerMask.NameToLayer("Ground");
        track.go = Engine.BuildAsset(() => Scenes.Make<MeshRenderer>("TrackTile").gameObject);
        // There are 50 tiles on a collider 4 units wide. The BoxCollider added next is handed to
        // the track as groundBoxCollider.
        track.numberOfTiles = 50;
        track.colliderWidth = 4f;
        track.groundBoxCollider = track.gameObject.AddComponent<BoxCollider>();

        // The runner is built before the camera rig because the rig reads the runner's Rigidbody
        // and pelvis.
        GalnefenPlayer runner = BuildRunner();
        GalnefenCamera follow = Scenes.Make<GalnefenCamera>("CameraRig");
        // The camera sits 14 units behind the rig as a perspective camera with a 40-degree field
        // of view.
        follow.cameraGroup = Scenes.Make("CameraGroup", follow.transform, new Vector3(0f, 0f, -14f)).transform;
        Camera cam = Scenes.Make<Camera>("Main Camera", follow.cameraGroup);
        cam.tag = "MainCamera";
        cam.fieldOfView = 40f;
        follow.playerRigidbody = runner.GetComponent<Rigidbody>();
        follow.followObject = runner.transform;
        follow.playerRootJoint = runner.ragdollTransitionScript.pelvisTransform;
    }

    static GalnefenPlayer BuildRunner()
    {
        GameObject root = Scenes.Make("Runner");
        root.layer = PlayerLayer;
        // With position z and rotation x and y frozen, the root body moves only in the x-y plane
        // and turns only about z.
        root.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
        BoxCollider box = root.AddComponent<BoxCollider>();
        box.size = new Vector3(0.6f, 1.8f, 0.6f);
        // Centring the 1.8-high box at y 0.9 puts its bottom at the root's origin.
        box.center = new Vector3(0f, 0.9f, 0f);
        Animation anim = root.AddComponent<Animation>();
        foreach (string name in new[] { "IdleJogg", "Run" })
        {
            // Clips for an Animation component must be legacy.
            var clip = new AnimationClip { legacy = true, name = name, wrapMode = WrapMode.Loop };
            // The curve holds localScale.x at 1 from 0 to 0.7 seconds. It gives the clip a
            // 0.7-second length without changing the scale.
            clip.SetCurve("", typeof(Transform), "localScale.x", AnimationCurve.Linear(0f, 1f, 0.7f, 1f));
            anim.AddClip(clip, name);
        }

        Transform t = root.transform;
        Transform bones = Scenes.Make("Ragdoll", t).transform;
        // The pelvis is made at y 1 with no connected body, so it gets no joint. The spine sits
        // 0.45 above it, and the legs sit at x -0.1 and 0.1, 0.5 below it, each 0.9 long and
        // jointed to the pelvis.
        Rigidbody pelvis = Bone("pelvis", bones, null, 0f, 1f, 0.35f);
        Rigidbody spine = Bone("spine", pelvis.transform, pelvis, 0f, 0.45f, 0.5f);
        Rigidbody lLeg = Bone("lLeg", pelvis.transform, pelvis, -0.1f, -0.5f, 0.9f);
        Rigidbody rLeg = Bone("rLeg", pelvis.transform, pelvis, 0.1f, -0.5f, 0.9f);
        RagdollTransition ragdoll = root.AddComponent<RagdollTransition>();
        ragdoll.ragdollRootTransform = bones;
        ragdoll.playerAnimation = anim;
        ragdoll.pelvisTransform = pelvis.transform;
        // The anchor is a kinematic body at y 1, the same height as the pelvis.
        ragdoll.pelvisFixedJointParent = Scenes.Make<Rigidbody>("PelvisAnchor", t, new Vector3(0f, 1f, 0f));
        ragdoll.pelvisFixedJointParent.isKinematic = true;
        ragdoll.animationJoints = new[] { pelvis, spine, lLeg, rLeg }.Select(b => b.transform).ToArray();
        ragdoll.groundLayerMask = LayerMask.GetMask("Ground");
        // This is an empty array, not null.
        ragdoll.fallApartCharacterJoints = new CharacterJoint[0];
        ragdoll.ragdollPhysicMaterial = new PhysicMaterial { bounciness = 0.2f };
        ragdoll.lShoulderAngle = Scenes.Make("lShoulderAngle", spine.transform, new Vector3(-0.2f, 0.25f, 0f)).transform;
        ragdoll.rShoulderAngle = Scenes.Make("rShoulderAngle", spine.transform, new Vector3(0.2f, 0.25f, 0f)).transform;
        // The ankles sit 0.45 below each leg's centre, which is the lower end of its 0.9-long box.
        ragdoll.lAnkle = Scenes.Make("lAnkle", lLeg.transform, new Vector3(0f, -0.45f, 0f)).transform;
        ragdoll.rAnkle = Scenes.Make("rAnkle", rLeg.transform, new Vector3(0f, -0.45f, 0f)).transform;

        GalnefenPlayer player = root.AddComponent<GalnefenPlayer>();
        player.ragdollTransitionScript = ragdoll;
        player.playerAnimation = anim;
        return player;
    }

    // A ragdoll bone: a kinematic body with its collider off and a joint to its parent bone, until the runner goes limp.
    static Rigidbody Bone(string name, Transform parent, Rigidbody connected, float x, float y, float length)
    {
        // Each bone goes on the ragdoll layer, so the layer rules set in Build apply to it.
        GameObject bone = Scenes.Make(name, parent, new Vector3(x, y, 0f));
        bone.layer = RagdollLayer;
        Rigidbody body = bone.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.mass = 0.1f;
        BoxCollider box = bone.AddComponent<BoxCollider>();
        box.size = new Vector3(0.2f, length, 0.2f);
        box.enabled = false;
        // Only bones given a parent body get a CharacterJoint, so the pelvis has none.
        if (connected != null)
            bone.AddComponent<CharacterJoint>().connectedBody = connected;
        return body;
    }
}
