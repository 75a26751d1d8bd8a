// The event scene set-up that all six event scenes share: persistent objects and services, the run and intro cameras,
// the athlete, the HUD, weapon choice, results screens, caches and the track, the event controller; then AddRules
// adds the event's rules object (one method per event, in Events/<Scene>.cs), which names its course. Also the prefabs the event code
// loads: athlete, guns, bullets, leg guns, cached effects, obstacles, track art and crowd; each event's courses are in its own file.
using System;
using System.IO;
using System.Linq;
using DalteRia;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public static partial class EventScene
{
    /// <summary>
    /// Layer 5 is Unity's built-in UI layer and layer 2 its built-in Ignore Raycast layer, so
    /// bullets are left out of raycasts that use the default mask. The others are project layers
    /// used by the masks and collision settings below.
    /// </summary>
    const int UiLayer = 5, PlayerLayer = 9, RagdollLayer = 10, BulletLayer = 2, TutorialLayer = 12, BackgroundLayer = 11;
    /// <summary>
    /// The GUI is built 1000 units up, away from the track, and is seen through GuiCamera, which
    /// sits 10 units back from it.
    /// </summary>
    static readonly Vector3 GuiOrigin = new Vector3(0f, 1000f, 0f);
    /// <summary>
    /// Build sets gui and guiCamera before calling the GUI builders that read them, and each Build
    /// replaces them. Calling a builder before Build would give Ui a null parent.
    /// </summary>
    static Transform gui;
    static Camera guiCamera;

    public static void Build(string sceneName)
    {
        // The project's layer collision matrix: ragdoll parts and bullets pass through the athlete and each other.
        foreach (int layer in new[] { PlayerLayer, RagdollLayer, BulletLayer, TutorialLayer })
        {
            // Ignoring is symmetric, so each listed layer passes through ragdoll and bullet parts.
            // Player–player and tutorial–tutorial pairs are not touched here.
            Physics.IgnoreLayerCollision(RagdollLayer, layer);
            Physics.IgnoreLayerCollision(BulletLayer, layer);
        }
        Persistent.Build();

        // Run camera rig, intro camera group and the main camera (with the shake) inside it.
        GameObject rig = Scenes.Make("CameraRig", null, new Vector3(2f, 1.7f, 0f));
        // Both camera scripts sit on the rig root and drive the chain built next: rig → TiltGroup
        // → CameraGroup → IntroCameras → Main Camera.
        RunnerCamera runner = rig.AddComponent<RunnerCamera>();
        IntroCamera intro = rig.AddComponent<IntroCamera>();
        runner.tiltGroup = Scenes.Make("TiltGroup", rig.transform).transform;
        // CameraGroup sits 14 units back along -z, so with no rotations the camera looks along +z
        // from (2, 1.7, -14) toward the lanes, which lie at z 0 and up.
        runner.cameraGroup = Scenes.Make("CameraGroup", runner.tiltGroup, new Vector3(0f, 0f, -14f)).transform;
        intro.camerasGroup = Scenes.Make("IntroCameras", runner.cameraGroup).transform;
        Camera main = Scenes.Make<Camera>("Main Camera", intro.camerasGroup);
        // Unity's Camera.main finds a camera by this tag.
        main.tag = "MainCamera";
        main.fieldOfView = 40f;
        // The mask is everything except bits 5 and 11, so the main camera draws neither the GUI
        // nor the stadium background. Those layers have their own cameras.
        main.cullingMask = ~(1 << UiLayer | 1 << BackgroundLayer);
        // Clearing depth only keeps whatever lower-depth cameras drew before it.
        main.clearFlags = CameraClearFlags.Depth;
        main.gameObject.AddComponent<Shaker>();
        // The stadium background: its own camera renders it into a texture shown blurred on a plane at the far end
        // of the main camera's view, unless the blur setting is off.
        Camera background = Scenes.Make<Camera>("BackgroundCamera", main.transform);
        // The background camera copies the main camera's field of view so its picture lines up
        // with the main view.
        background.fieldOfView = main.fieldOfView;
        // Depth -1 renders before the main camera's default depth of 0.
        background.depth = -1f;
        background.cullingMask = 1 << BackgroundLayer;
        BlurRenderTextureImageEffectNoBlit blur = background.gameObject.AddComponent<BlurRenderTextureImageEffectNoBlit>();
        // The background renders into a 512×256 texture with a 16-bit depth buffer.
        blur.camRenderTexture = new RenderTexture(512, 256, 16);
        // The blur plane is a child of the main camera, so it moves with the view.
        blur.bgPlaneRenderer = Art("BlurPlane", main.transform);
        blur.renderPlane = blur.bgPlaneRenderer.transform;
        blur.lowMaterial = Material();
        blur.highMaterial = Material();
        Scenes.Make<Light>("Directional Light").gameObject.AddComponent<LightGetter>();

        // With an orthographic size of 7.5 the GUI camera sees 15 units of height, world y 992.5
        // to 1007.5. At 16:9 that is about ±13.3 units of width, so HUD buttons at x ±11.5 and y
        // 6.5 sit near the edges. Depth 1 and a depth-only clear draw it over the main view.
        guiCamera = Scenes.Make<Camera>("GuiCamera", null, GuiOrigin + new Vector3(0f, 0f, -10f));
        guiCamera.orthographic = true;
        guiCamera.orthographicSize = 7.5f;
        guiCamera.depth = 1f;
        guiCamera.clearFlags = CameraClearFlags.Depth;
        gui = Scenes.Make("GUI", null, GuiOrigin).transform;
        // Unity layers are not inherited by children, so every GUI object is given layer 5 one by
        // one in Ui.
        gui.gameObject.layer = UiLayer;
        // Services are built only after both the GUI and main cameras exist, and receive both.
        Persistent.BuildServices(guiCamera, main);

        // Caches, explosions, particles, time and crowd.
        ObjectCacher cacher = Scenes.Make<ObjectCacher>("ObjectCacher");
        // Each pair is a resource name and a pool size, e.g. 12 ScrapHoming copies loaded from
        // "EventObjects/ScrapHoming". Every path here is one that RegisterPrefabs registers.
        cacher.cacheBlueprints = new[] { ("ScrapHoming", 12), ("DeathHit", 1), ("ExplotionFX", 4), ("GunSmokeTrail", 4), ("AmmoBulletShellEX", 2), ("ShootTargetShards", 6), ("WaterSplashFX", 2) }
            .Select(b => new CacheBlueprint { componentToCache = Resources.Load<Transform>("EventObjects/" + b.Item1), size = b.Item2 }).ToArray();
        ExplosionManager explosions = Scenes.Make<ExplosionManager>("ExplosionManager");
        // particlesName "Explosion" matches the particle system that ParticlesManager makes by
        // that name a few lines down.
        explosions.explosions = new[] { new ExplosionManager.Explosion { particlesName = "Explosion", numberOfParticles = 20, radius = 3f, force = 10f, cameraShakeForce = 0.2f, hitHitable = true } };
        explosions.explosionMask = LayerMask.GetMask("Default", "Ragdoll");
        ParticlesManager particles = Scenes.Make<ParticlesManager>("ParticlesManager");
        // Each named system becomes a child of ParticlesManager. "BulletHit" is the name bullets
        // ask for in BulletPrefab.
        particles.particleSystems = new[] { "Explosion", "BulletHit", "FlipScore", "GlassShatter" }.Select(n => Scenes.Make<ParticleSystem>(n, particles.transform)).ToArray();
        Scenes.Make<TimeScaler>("TimeScaler");
        Scenes.Make<CrowdWaveControl>("CrowdWaveControl");
        GetMedal getMedal = Scenes.Make<GetMedal>("GetMedal");

        // Ammo is built before the athlete and controller because both the controller and the HUD
        // presentation hold it.
        Ammo ammo = BuildAmmo();
        GameObject crosshairs = Ui("Crosshairs", gui);
        // The crosshair group is scaled to 1/20 under the GUI root.
        crosshairs.transform.localScale = Vector3.one * 0.05f;
        Ui("Crosshair", crosshairs.transform).AddComponent<Crosshair>();

        // Instantiate names the copy "Athlete(Clone)", so it is renamed. BotRace later finds this
        // athlete through FindObjectOfType.
        Athlete athlete = UnityEngine.Object.Instantiate(Resources.Load<Athlete>("Athletes/Athlete"));
        athlete.name = "Athlete";
        athlete.crosshair = crosshairs;

        EventController controller = Scenes.Make<EventController>("EventController");
        controller.ammo = ammo;
        BuildHud(controller, ammo);
        controller.weaponSelector = BuildWeaponSelector();
        BuildResults(controller);
        // The intro flash is scaled to 30×20 and hidden until the controller shows it.
        controller.introFlashRenderer = Ui("IntroFlash", gui).AddComponent<SpriteRenderer>();
        controller.introFlashRenderer.transform.localScale = new Vector3(30f, 20f, 1f);
        controller.introFlashRenderer.gameObject.SetActive(false);
        // IntroTutorial is added disabled, so it does nothing until something enables it.
        controller.gameObject.AddComponent<IntroTutorial>().enabled = false;
        controller.getMedal = getMedal;

        BuildSignal();
        BuildTrack();
        // The rules come last, once the track, controller and GUI they may look up exist; the
        // returned rules object is not used here.
        AddRules(sceneName, Scenes.Make("Rules"));
    }

    // The per-event hook: each event's method adds its rules class, its course name and the scene objects it reads.
    static EventRules AddRules(string sceneName, GameObject rulesHolder)
    {
        // Matching is on the lower-cased name, so "Hurdles" and "HURDLES" both pick HurdlesRules.
        // "horizontalbars" maps to BarsRules, and any other name throws.
        switch (sceneName.ToLowerInvariant())
        {
            case "hurdles": return HurdlesRules(rulesHolder);
            case "highjump": return HighJumpRules(rulesHolder);
            case "longjump": return LongJumpRules(rulesHolder);
            case "shooting": return ShootingRules(rulesHolder);
            case "horizontalbars": return BarsRules(rulesHolder);
            case "diving": return DivingRules(rulesHolder);
        }
        throw new ArgumentException("no event scene " + sceneName);
    }

    static T Rules<T>(GameObject holder, GameController.EventName scene, string name, string instruction) where T : EventRules
    {
        T rules = holder.AddComponent<T>();
        rules.eventScene = scene;
        rules.eventName = name;
        rules.instruction = instruction;
        // Enum ToString gives the member name, so EventName.Hurdles gives "Hurdles1". BotRace's
        // course path "Courses/Hurdles/Hurdles1" ends in the same name.
        rules.defaultLevel = scene + "1";
        return rules;
    }

    static NextObstacleIndicator NextObstacle()
    {
        // The indicator sits at the GUI's right edge (x 11), with its distance text one unit
        // below.
        NextObstacleIndicator next = Ui("NextObstacle", gui, 11f, 0f).AddComponent<NextObstacleIndicator>();
        next.distanceCounter = Text("NextObstacleDistance", next.transform, 0f, -1f);
        next.pointer = Ui("Pointer", next.transform).transform;
        next.cam = Scenes.Make<Camera>("NextObstacleCamera", next.transform);
        // Depth -1 and mask 1 make this camera draw only the Default layer (bit 0) before the main
        // camera. It reads guiCamera, so Build must have set that first.
        next.cam.depth = -1f;
        next.cam.cullingMask = 1;
        next.guiCamera = guiCamera;
        return next;
    }

    // ---- GUI ----

    static GameObject Ui(string name, Transform parent, float x = 0f, float y = 0f)
    {
        GameObject go = Scenes.Make(name, parent, new Vector3(x, y, 0f));
        // Each Ui object is on the UI layer, so the tap command finds it through GuiCamera, never
        // through the main camera.
        go.layer = UiLayer;
        return go;
    }

    static TextMeshPro Text(string name, Transform parent, float x, float y, string text = "")
    {
        // TextMeshPro is a TMP_Text, so GamePlayer's screen listing prints it while enabled. The
        // default empty text is skipped there until the game sets one.
        TextMeshPro tmp = Ui(name, parent, x, y).AddComponent<TextMeshPro>();
        tmp.text = text;
        return tmp;
    }

    static Material Material()
    {
        // Each call makes a new Material, so renderers never share one, and changing one
        // renderer's material leaves the others alone.
        return new Material(Shader.Find("Standard"));
    }

    // A blank mesh with its own material, for renderers whose material or mesh the code reads.
    static Renderer Art(string name, Transform parent, float x = 0f, float y = 0f)
    {
        GameObject go = Scenes.Make(name, parent, new Vector3(x, y, 0f));
        // Art takes its parent's layer, so art under the GUI is seen by GuiCamera, while art with
        // no parent lands on layer 0 (Default).
        go.layer = parent != null ? parent.gameObject.layer : 0;
        // The mesh is empty, so the renderer draws nothing, but its mesh and material can still be
        // read and set.
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
        Renderer renderer = go.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = Material();
        return renderer;
    }

    // A touch button whose click calls the handler, as the inspector's EventTrigger entries do.
    static T Button<T>(string name, Transform parent, float x, float y, string label, UnityAction click) where T : NorreTo.Button
    {
        // Each button gets a 2.5 × 1.2 × 0.2 box collider, which is what the tap command's screen
        // point lands on.
        return Clickable<T>(Ui(name, parent, x, y), new Vector3(2.5f, 1.2f, 0.2f), label, click);
    }

    /// <summary>
    /// The collider gives the object a hit box, and ScreenPointOf ranks objects with a collider
    /// first.
    /// </summary>
    static T Clickable<T>(GameObject go, Vector3 size, string label, UnityAction click) where T : NorreTo.Button
    {
        T button = go.AddComponent<T>();
        go.AddComponent<BoxCollider>().size = size;
        // A null label adds no text component, so BuyButton shows only its child caption and
        // WeaponSelectItem shows no label.
        if (label != null)
            button.gameObject.AddComponent<TextMeshPro>().text = label;
        // A null click leaves trigger unset. GunButton relies on AthleteTouchControls instead, and
        // WeaponSelectItem sets its own trigger.
        if (click != null)
        {
            button.trigger = button.gameObject.AddComponent<EventTrigger>();
            var entry = new EventTrigger.Entry();
            // The listener ignores the event data and just calls the handler.
            entry.callback.AddListener(e => click());
            button.trigger.triggers.Add(entry);
        }
        return button;
    }

    static AnimatedButton Button(string name, Transform parent, float x, float y, string label, UnityAction click)
    {
        return Button<AnimatedButton>(name, parent, x, y, label, click);
    }

    static ButtonGreyer Greyer(NorreTo.Button button)
    {
        ButtonGreyer greyer = button.gameObject.AddComponent<ButtonGreyer>();
        // Each greyer controls one empty art renderer made as a child named after the button plus
        // "Art".
        greyer.outSettings = new[] { new ButtonGreyer.GreyOutRenderer { renderer = Art(button.name + "Art", button.transform) } };
        return greyer;
    }

    static Animation Anim(GameObject go, params (string name, float length)[] clips)
    {
        Animation anim = go.AddComponent<Animation>();
        foreach (var c in clips)
        {
            // Each clip is a legacy clip whose only curve holds localScale.x at 1 from time 0 to
            // the given length. The clip therefore has the stated length, and playing it sets x
            // scale to 1.
            var clip = new AnimationClip { legacy = true, name = c.name };
            clip.SetCurve("", typeof(Transform), "localScale.x", AnimationCurve.Linear(0f, 1f, c.length, 1f));
            anim.AddClip(clip, c.name);
        }
        return anim;
    }

    static AnimationCurve Curve()
    {
        // Every shared curve is a fresh ease-in-out from (0, 0) to (1, 1).
        return AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    }

    static Ammo BuildAmmo()
    {
        // The ammo display sits at the GUI's bottom left, (-6, -6.3).
        Ammo ammo = Ui("Ammo", gui, -6f, -6.3f).AddComponent<Ammo>();
        // There is one count per gun type index 0–5. levelUpBullets is the count plus 2, so the
        // first type goes from 6 to 8 and the second from 20 to 22.
        int[] counts = { 6, 20, 3, 4, 20, 8 };
        ammo.gunsAmmaData = counts.Select((n, i) =>
        {
            GameObject row = Ui("Bullets" + (Ammo.GunType)i, ammo.transform);
            // Each row gets one "Bullet" template object, a silhouette renderer and an empty
            // bullet list.
            return new Ammo.AmmoData { defaultMaxBullets = n, levelUpBullets = n + 2, bulletGO = Ui("Bullet", row.transform), bulletSilhouetteRenderer = Art("Silhouette" + (Ammo.GunType)i, ammo.transform), bullets = new System.Collections.Generic.List<GameObject>() };
        }).ToArray();
        ammo.reloadMotionX = Curve();
        ammo.reloadIndicator = Ui("ReloadIndicator", gui).AddComponent<ReloadIndicator>();
        ammo.reloadIndicator.guiCamera = guiCamera;
        Text("ReloadText", ammo.reloadIndicator.transform, 0f, 0f, "RELOAD");
        // The reload indicator and its "RELOAD" text start hidden.
        ammo.reloadIndicator.gameObject.SetActive(false);
        ammo.noAmmoFlashRenderer = Art("NoAmmoFlash", ammo.transform);
        ammo.noAmmoScript = Ui("NoAmmo", ammo.transform, 3f, 2f).AddComponent<NoAmmo>();
        ammo.noAmmoScript.showHideGroup = Text("NoAmmoText", ammo.noAmmoScript.transform, 0f, 0f, "NO AMMO").gameObject;
        ammo.noAmmoScript.bulletGroup = Ui("NoAmmoBullet", ammo.noAmmoScript.showHideGroup.transform);
        ammo.noAmmoScript.bullet = Art("Bullet", ammo.noAmmoScript.bulletGroup.transform).gameObject;
        ammo.noAmmoScript.crossLine1 = Art("CrossLine1", ammo.noAmmoScript.showHideGroup.transform).gameObject;
        ammo.noAmmoScript.crossLine2 = Art("CrossLine2", ammo.noAmmoScript.showHideGroup.transform).gameObject;
        return ammo;
    }

    static void BuildHud(EventController controller, Ammo ammo)
    {
        Transform hud = Ui("Hud", gui).transform;
        HudButtonsTransitioner buttons = hud.gameObject.AddComponent<HudButtonsTransitioner>();
        controller.hudButtons = buttons;
        // Each handler reads EventController.instance when clicked, not when built, so it reaches
        // whatever controller is current at that moment.
        buttons.exitButton = Button("ExitButton", hud, -11.5f, 6.5f, "EXIT", () => EventController.instance.OnExitClicked());
        buttons.pauseButton = Button("PauseButton", hud, 11.5f, 6.5f, "PAUSE", () => EventController.instance.OnPauseClicked());
        buttons.pauseButtonRenderer = Art("PauseIcon", buttons.pauseButton.transform);
        // The unpause mesh is a blank Mesh, so switching the pause icon to it draws nothing.
        buttons.unpauseButtonMesh = new Mesh();
        buttons.resetButton = Button("ResetButton", hud, 8.5f, 6.5f, "RETRY", () => EventController.instance.OnResetClicked());
        buttons.resetButtonRenderer = Art("ResetIcon", buttons.resetButton.transform);
        controller.resetButton = buttons.resetButton.gameObject;
        // The pause menu is nested in an anchor at x -10, the left side of the HUD.
        buttons.pauseMenu = Ui("PauseMenu", Ui("PauseMenuAnchor", hud, -10f, 0f).transform);
        buttons.exitButtonpausePosition = new Vector3(0f, 2f, 0f);
        buttons.movieButtonpausePosition = new Vector3(0f, -1f, 0f);
        buttons.pauseTextGroup = Ui("PauseTextGroup", hud, 0f, 3f).transform;
        Text("PauseText", buttons.pauseTextGroup, 0f, 0f, "PAUSED");
        buttons.stats = Ui("Stats", hud);
        ReplayRecorderButton replay = Ui("ReplayRecorder", hud, 11.5f, -1f).AddComponent<ReplayRecorderButton>();
        replay.button = Ui("ReplayButton", replay.transform);

        // The FIRE button gets no click handler; AthleteTouchControls holds it instead. Its
        // collider is enlarged to 4×3, larger than other buttons.
        NorreTo.Button gun = Button<NorreTo.Button>("GunButton", hud, 10.5f, -5f, "FIRE", null);
        gun.GetComponent<BoxCollider>().size = new Vector3(4f, 3f, 0.2f);
        gun.gameObject.AddComponent<AthleteTouchControls>().button = gun;
        // On wide iPhones the HUD's left-edge buttons move clear of the notch; the right-edge ones stay.
        gui.gameObject.AddComponent<IphoneXoffsetHelper>().offsetNodes = new[] { new IphoneXoffsetHelper.OffsetData { offsetTransform = hud, offset = new Vector3(0.6f, 0f, 0f),
            noOffsetChildTransforms = new[] { buttons.pauseButton.transform, buttons.resetButton.transform, replay.transform, gun.transform } } };

        EventPresentation presentation = Ui("EventPresentation", gui).AddComponent<EventPresentation>();
        controller.eventPresentation = presentation;
        presentation.ammoScript = ammo;
        presentation.lerpDownCurve = Curve();
        presentation.downStartWaitDuration = 0.5f;
        presentation.emblemPrefab = Resources.Load<EventEmblem>("EventObjects/EventEmblem");
        presentation.emblemHolder = Ui("EmblemHolder", presentation.transform, -11f, 4.5f).transform;
        // The HUD view is built under the presentation and starts hidden.
        presentation.view = Ui("HudView", presentation.transform, 0f, 3.5f);
        presentation.view.SetActive(false);
        GameObject box = Ui("UiBox", presentation.view.transform, 0f, 3f);
        // The UI box carries two 0.5-second clips, "CourseStartExit" and "CourseCounterIn1".
        presentation.uiBoxAnimation = Anim(box, ("CourseStartExit", 0.5f), ("CourseCounterIn1", 0.5f));
        presentation.eventName = Text("EventName", box.transform, 0f, 1f);
        presentation.courseCounter = Text("CourseCounter", box.transform, 0f, -1f);
        presentation.courseCounter.gameObject.SetActive(false);
        // The Timer sits on the Timer text object, and its text field points to that same object's
        // TextMeshPro.
        controller.timer = Text("Timer", box.transform, -3f, 0f).gameObject.AddComponent<Timer>();
        controller.timer.text = controller.timer.GetComponent<TextMeshPro>();
        // The timer box art sits under the timer text at (-3, 0), and the qualify box at (3, 0)
        // shares its place with the normal qualification content.
        presentation.timerBoxRenderer = Art("TimerBox", box.transform, -3f, 0f);
        presentation.qualifyBoxRenderer = Art("QualifyBox", box.transform, 3f, 0f);
        controller.distanceMeter = Text("DistanceMeter", box.transform, 0f, 0f);
        controller.normalQualificationContent = Ui("NormalQualification", box.transform, 3f, 0f);
        controller.qualificationDisplay = Ui("QualificationDisplay", controller.normalQualificationContent.transform).AddComponent<QualificationDisplay>();
        controller.qualificationDisplay.text = Text("QualificationText", controller.qualificationDisplay.transform, 0f, 0f);
        controller.qualificationDisplay.box = Ui("QualificationBox", controller.qualificationDisplay.transform);
        controller.qualificationDisplay.backPanel = Ui("QualificationPanel", controller.qualificationDisplay.box.transform);
        // The medal qualification text starts hidden, so only the normal qualification content
        // shows at first.
        controller.medalQualificationContent = Text("MedalQualification", box.transform, 3f, 0f, "COLLECT THE MEDALS").gameObject;
        controller.medalQualificationContent.SetActive(false);

        EventSplashPresentation splash = Ui("Splash", presentation.transform).AddComponent<EventSplashPresentation>();
        presentation.splash = splash;
        splash.emblemPrefab = presentation.emblemPrefab;
        splash.emblemDownRotation = Ui("EmblemDownRotation", splash.transform, 0f, 2.5f);
        splash.emblemHolder = Ui("SplashEmblemHolder", splash.emblemDownRotation.transform).transform;
        splash.nameHolder = Ui("NameHolder", splash.transform, 0f, 0f);
        splash.nameDisplay = Text("SplashName", splash.nameHolder.transform, 0f, 0f);
        splash.qualificationDisplay = Ui("SplashInstruction", splash.transform, 0f, -1.5f);
        splash.qualificationText = Text("InstructionText", splash.qualificationDisplay.transform, 0f, 0f);
        splash.tapIndicator = Text("TapIndicator", splash.transform, 0f, -3f, "TAP").gameObject;
        splash.tapIndicator.SetActive(false);
        // The whole splash is hidden only after its children are built; they start hidden along
        // with it.
        splash.gameObject.SetActive(false);
    }

    static WeaponSelector BuildWeaponSelector()
    {
        WeaponSelector selector = Ui("WeaponSelector", gui).AddComponent<WeaponSelector>();
        Transform t = selector.transform;
        // A single EquipmentDataManager is loaded and handed to the selector, the buy module and
        // the level-up module, so all three refer to the same object.
        EquipmentDataManager equipment = Resources.Load<EquipmentDataManager>("EquipmentDataManager");
        selector.equipmentManager = equipment;
        selector.guiCamera = guiCamera;
        selector.selectItemPrefab = Resources.Load<WeaponSelectItem>("EventObjects/WeaponSelectItem");
        // Items are spaced 5 units apart along x.
        selector.sliderMenu = Ui("SliderMenu", t, 0f, 1.5f).AddComponent<SliderMenu>();
        selector.sliderMenu.spacing = 5f;
        selector.sliderMenu.x = true;
        selector.sliderMenu.max = 0f;
        selector.sliderMenu.keepColliderPosition = false;
        selector.selectItemParent = selector.sliderMenu.transform;
        selector.nameDisplay = Text("WeaponName", t, 0f, -1.5f);
        selector.scrapCounter = Text("ScrapCounter", t, 11f, 4.5f);
        selector.noScrapIndication = selector.scrapCounter.gameObject.AddComponent<Shaker>();

        // GO, the reload panel, the buy button and SOLD OUT all sit at (0, -4). After building,
        // only GO stays active, so "tap GoButton" finds it.
        AnimatedButtonNode go = Button<AnimatedButtonNode>("GoButton", t, 0f, -4f, "GO", () => WeaponSelector.instance.GoButton());
        // The five clips sit on a child animation node, with a "button_joint" object under it.
        go.buttonAnimationNode = Anim(Ui("GoAnimation", go.transform), ("Init", 0.3f), ("PressDown", 0.1f), ("Release", 0.1f), ("PressConfirm", 0.2f), ("PressConfirmDisappear", 0.2f));
        Ui("button_joint", go.buttonAnimationNode.transform);
        go.ArtGroup = Art("GoArt", go.transform).transform;
        selector.goButton = go;

        selector.reloadPanel = Ui("ReloadPanel", t, 0f, -4f);
        selector.reloadIndication = selector.reloadPanel.AddComponent<Shaker>();
        // Inside the reload panel, the scrap reload button sits at x -3 and the video button at x
        // +3. Each has its own greyer.
        AnimatedButton scrap = Button("ReloadScrapButton", selector.reloadPanel.transform, -3f, 0f, "RELOAD", () => WeaponSelector.instance.ReloadButton());
        selector.scrapButtonGreyer = Greyer(scrap);
        selector.reloadCostDisplay = Text("ReloadCost", scrap.transform, 0f, -1.2f);
        AnimatedButton video = Button("ReloadVideoButton", selector.reloadPanel.transform, 3f, 0f, "VIDEO", () => WeaponSelector.instance.ReloadByAd());
        selector.movieButtonGreyer = Greyer(video);
        // The buy button has no label; its caption is a separate child text, which the screen
        // listing prints as "BuyButtonCaption".
        AnimatedButton buy = Button("BuyButton", t, 0f, -4f, null, () => WeaponSelector.instance.BuyButton());
        selector.buybutton = buy.gameObject;
        selector.buyButtonGreyer = Greyer(buy);
        selector.buyButtonCaption = Text("BuyButtonCaption", buy.transform, 0f, 0f);
        selector.soldOutPanel = Text("SoldOut", t, 0f, -4f, "SOLD OUT").gameObject;
        selector.soldOutPanel.SetActive(false);
        selector.reloadPanel.SetActive(false);
        selector.buybutton.SetActive(false);

        selector.buyModule = Ui("BuyModule", t).AddComponent<IAPBuyModule>();
        // The purchaser is added on the buy module's own object.
        selector.buyModule.purchaser = selector.buyModule.gameObject.AddComponent<IAP.Purchaser>();
        selector.buyModule.equipmentDataManager = equipment;
        selector.buyModule.iapLoader = Ui("IapLoader", selector.buyModule.transform);
        selector.buyModule.iapLoader.AddComponent<iapLoader>();
        // The IAP loader starts hidden.
        selector.buyModule.iapLoader.SetActive(false);

        // The level-up module sits at (-9, -4), left of the GO button.
        WeaponLevelUpModule levels = Ui("LevelUp", t, -9f, -4f).AddComponent<WeaponLevelUpModule>();
        selector.weaponLevelUpsModule = levels;
        levels.equipManager = equipment;
        levels.allContentHolder = Ui("LevelUpContent", levels.transform);
        GameObject group = Ui("LevelGroup", levels.allContentHolder.transform);
        // Only the level group is listed as shown for a level-up item. The gun kit counter sits
        // outside it, under the content holder.
        levels.showWhenLevelUpItem = new[] { group };
        levels.levelDisplay = Text("WeaponLevel", group.transform, 0f, 1.5f);
        // The handler reaches the module through WeaponSelector.instance when clicked.
        levels.levelUpButton = Button("LevelUpButton", group.transform, 0f, 0f, "LEVEL UP", () => WeaponSelector.instance.weaponLevelUpsModule.OnLevelUpButtonPressed()).gameObject;
        levels.maxLevelIndication = Text("MaxLevel", group.transform, 0f, 0f, "MAX").gameObject;
        levels.gunKitCounter = Text("GunKitCounter", levels.allContentHolder.transform, 0f, -1.5f);
        return selector;
    }

    static void BuildResults(EventController controller)
    {
        // Results sit at (0, 3.5), with the status line below the result line.
        ResultsDisplay results = Ui("ResultsDisplay", gui, 0f, 3.5f).AddComponent<ResultsDisplay>();
        controller.resultsDisplay = results;
        results.resultGroup = Ui("ResultGroup", results.transform);
        results.resultText = Text("ResultText", results.resultGroup.transform, 0f, 1f);
        results.statusText = Text("ResultStatus", results.resultGroup.transform, 0f, 0f);
        results.roundScoreGroup = Ui("RoundScore", results.transform, 0f, -1f);
        results.roundScoreText = Text("RoundScoreText", results.roundScoreGroup.transform, 0f, 0f);
        results.roundLabelText = Text("RoundLabel", results.roundScoreGroup.transform, 0f, 0.8f);
        results.bestText = Text("BestText", results.transform, 0f, -1f);
        results.newBestSign = Text("NewBest", results.transform, 3f, -1f, "NEW BEST!").gameObject;
        // "PERFECT!" sits at (0, 5) and starts hidden.
        controller.perfect = Text("Perfect", gui, 0f, 5f, "PERFECT!").gameObject;
        controller.perfect.SetActive(false);

        SuccessScreen success = Ui("SuccessScreen", gui, 0f, -1.5f).AddComponent<SuccessScreen>();
        controller.successScreen = success;
        FlashingLoadingBar bar = Ui("MedalBar", success.transform).AddComponent<FlashingLoadingBar>();
        success.loadingBarScript = bar;
        // The medal bar is 5 units wide, and its gradient is a default new Gradient.
        bar.loadingBarWidth = 5f;
        bar.loadningBarRenderer = Art("BarFill", bar.transform);
        bar.endLineTransform = Ui("BarEnd", bar.transform).transform;
        bar.loadningGradient = new Gradient();
        SuccessScreenMedalBehavior[] medals = new[] { "Bronze", "Silver", "Gold" }.Select((m, i) =>
        {
            // Medals go at x = -5 + 5i, so -5, 0 and 5. They appear with delays of 0, 0.1 and 0.2
            // s.
            SuccessScreenMedalBehavior medal = Ui(m + "Medal", success.transform, -5f + 5f * i, 1.5f).AddComponent<SuccessScreenMedalBehavior>();
            medal.inWaitTime = 0.1f * i;
            medal.soundId = "medalGet";
            medal.moveTrans = Ui(m + "Move", medal.transform).transform;
            medal.medalRenderer = Art(m + "Art", medal.moveTrans);
            medal.inactiveMedalMaterial = Material();
            // Highlight texts are the upper-cased medal names, e.g. "BRONZE".
            medal.highlightTrans = Text(m + "Highlight", medal.transform, 0f, -1f, m.ToUpperInvariant()).transform;
            return medal;
        }).ToArray();
        // This runs as a second pass because each medal needs the other two already built. Silver,
        // for instance, gets the Bronze and Gold highlights.
        foreach (SuccessScreenMedalBehavior medal in medals)
            medal.otherHighlightTrans = medals.Where(m => m != medal).Select(m => m.highlightTrans).ToArray();
        // The array order Bronze, Silver, Gold matches indexes 0, 1 and 2.
        success.bronzeMedal = medals[0].gameObject;
        success.silverMedal = medals[1].gameObject;
        success.goldMedal = medals[2].gameObject;
        success.goldGoalText = Text("GoldGoal", success.transform, 5f, 0f);
        success.goldCriteriaHolder = Ui("GoldCriteria", success.transform, 5f, 0f).transform;
        success.successScreenButtons = Ui("SuccessButtons", success.transform, 0f, -2.5f).transform;
        Button("SuccessNextButton", success.successScreenButtons, 3f, 0f, "NEXT", () => EventController.instance.OnNextClicked());
        Button("SuccessRetryButton", success.successScreenButtons, -3f, 0f, "RETRY", () => EventController.instance.OnResetClicked());
        LeaderboardsDisplay boards = Ui("Leaderboards", success.transform, 9f, -2.5f).AddComponent<LeaderboardsDisplay>();
        success.leaderboardsDisplay = boards;
        // Only Hurdles is listed for the extra leaderboard display.
        boards.showExtraDisplayIn = new[] { GameController.EventName.Hurdles };
        // The leaderboard button finds its display with FindObjectOfType when clicked, and starts
        // hidden.
        boards.animButt = Button("LeaderboardButton", boards.transform, 0f, 0f, "LEADERBOARDS", () => UnityEngine.Object.FindObjectOfType<LeaderboardsDisplay>().OnLeaderboardsButton());
        boards.animButt.gameObject.SetActive(false);
        boards.infoHolder = Ui("LeaderboardInfo", boards.transform, 0f, 1.5f);
        boards.infoCaption = Text("InfoCaption", boards.infoHolder.transform, 0f, 0.5f);
        boards.infoCounter = Text("InfoCounter", boards.infoHolder.transform, 0f, -0.5f);
        boards.infoHolder.SetActive(false);
        // The success screen and everything under it start hidden.
        success.gameObject.SetActive(false);

        FailScreen fail = Ui("FailScreen", gui, 0f, -1.5f).AddComponent<FailScreen>();
        controller.failScreen = fail;
        fail.failText = Text("FailText", fail.transform, 0f, 1.5f, "FAILED").gameObject;
        // The fail screen has RETRY on the left (x -3) and EXIT on the right (x 3).
        fail.buttons = new[]
        {
            Button("FailRetryButton", fail.transform, -3f, -2.5f, "RETRY", () => EventController.instance.OnResetClicked()),
            Button("FailExitButton", fail.transform, 3f, -2.5f, "EXIT", () => EventController.instance.OnExitClicked())
        };
        fail.gameObject.SetActive(false);

        DailyChallengeSuccess daily = Ui("DailySuccess", gui, 0f, -1.5f).AddComponent<DailyChallengeSuccess>();
        controller.dailyChallengeSuccessScreen = daily;
        Text("DailyText", daily.transform, 0f, 1.5f, "DAILY CHALLENGE CLEARED");
        // The daily screen has NEXT on the right (x 3) and EXIT on the left (x -3).
        daily.buttons = new[]
        {
            Button("DailyNextButton", daily.transform, 3f, -2.5f, "NEXT", () => EventController.instance.OnNextClicked()),
            Button("DailyExitButton", daily.transform, -3f, -2.5f, "EXIT", () => EventController.instance.OnExitClicked())
        };
        daily.gameObject.SetActive(false);

        ScrapResults scrap = Ui("ScrapResults", gui, 0f, -6f).AddComponent<ScrapResults>();
        controller.scrapResults = scrap;
        // The gift view comes from the map scene's builder and is placed under the GUI root.
        scrap.giftView = MapScene.BuildGiftView(gui);
        scrap.pickedText = Text("ScrapPicked", scrap.transform, -2f, 0f);
        scrap.totalText = Text("ScrapTotal", scrap.transform, 2f, 0f);
        // The gift handler reaches the results through EventController.instance when clicked.
        scrap.giftButton = Button("GiftButton", scrap.transform, 6f, 0f, "GIFT", () => EventController.instance.scrapResults.OnGiftButton());
        // Scrap results start hidden.
        scrap.gameObject.SetActive(false);

        AppearScoreEffect score = Ui("ScoreEffect", gui, 0f, 1f).AddComponent<AppearScoreEffect>();
        score.scoreBoard = Ui("ScoreBoard", score.transform);
        score.scoreNumberText = Text("ScoreNumber", score.scoreBoard.transform, 0f, 0f);
        score.scoreNameText = Text("ScoreName", score.scoreBoard.transform, 0f, 1f);
    }

    static void BuildSignal()
    {
        StartSignal signal = Ui("StartSignal", gui, 0f, 2f).AddComponent<StartSignal>();
        // The start signal carries four clips on its own object.
        signal.countdownAnimation = Anim(signal.gameObject, ("OffIdle", 1f), ("Activate", 0.5f), ("ShootStartWave", 1f), ("ShootStartFall", 1f));
        AnimateTetureSheet sheet = Art("SignalSheet", signal.transform).gameObject.AddComponent<AnimateTetureSheet>();
        sheet.objectRenderer = sheet.GetComponent<Renderer>();
        // A 4×3 grid has 12 frames, indexes 0 to 11, and the sheet starts on frame 3.
        sheet.uvGridSize = new Vector2(4f, 3f);
        sheet.startFrame = 3;
        // Every frame lasts 0.15 s.
        Func<bool, int[], AnimateTetureSheet.TextureAnimation> frames = (loop, f) => new AnimateTetureSheet.TextureAnimation
        {
            loop = loop,
            frames = f.Select(i => new AnimateTetureSheet.FrameData { frameIndex = i, duration = 0.15f }).ToArray()
        };
        // The countdown plays its four frames once, 0.6 s in all. The other three loop two frames,
        // a 0.3 s cycle.
        sheet.countdownAnimation = frames(false, new[] { 2, 1, 0, 6 });
        sheet.shootAnimation = frames(true, new[] { 6, 7 });
        sheet.round1Animation = frames(true, new[] { 4, 8 });
        sheet.round2Animation = frames(true, new[] { 5, 8 });
        signal.animateTetureSheetScript = sheet;
        signal.startPS1 = Scenes.Make<ParticleSystem>("Confetti", signal.transform);
    }

    // The stadium: track art generator with its tile parts, turned so the track runs along +x, and the ground collider.
    static void BuildTrack()
    {
        TrackArtGenerator track = Scenes.Make<TrackArtGenerator>("TrackArtGenerator");
        // A 90° turn about y carries the generator's local +z onto world +x, which is why the
        // ground box below runs along z.
        track.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        track.gameObject.AddComponent<BackgroundObjectsGenerator>();
        TrackColorGenerator colors = track.gameObject.AddComponent<TrackColorGenerator>();
        colors.trackMaterial = Material();
        CourseFlags flags = track.gameObject.AddComponent<CourseFlags>();
        flags.flagMaterial = Material();
        Scenes.Make("TrackLayer", track.transform);
        GameObject ground = Scenes.Make("GroundCollider", track.transform);
        ground.tag = "Ground";
        ground.layer = LayerMask.NameToLayer("Ground");
        BoxCollider groundBox = ground.AddComponent<BoxCollider>();
        // Box size and centre are in the generator's local space. The box is 15 wide and 2 thick,
        // with its top face at local y 0 (centre -1). It spans local z from -5 to 995, which the
        // turn lays along x.
        groundBox.size = new Vector3(15f, 2f, 1000f);
        groundBox.center = new Vector3(0f, -1f, 495f);

        Transform parts = Scenes.Make("TileParts", track.transform).transform;
        Func<string, float, float, GameObject> part = (name, x, y) => Art(name, parts, x, y).gameObject;
        var tiles = new TrackArtGenerator.CourseTrackTiles
        {
            trackNoTrackGround = part("NoTrackGround", 0f, 0f),
            trackStartGrounds = new[] { part("StartGround", 0f, 0f) },
            trackTileGround = part("TrackGround", 0f, 0f)
        };
        // The chained assignment puts one tile set object into all four fields, so a change
        // through one field shows in all of them.
        track.defaultCourseTrackTiles = track.shootingCourseTrackTiles = track.longjumpCourseTrackTiles = track.divingCourseTrackTiles = tiles;
        track.groundFront = part("GroundFront", -8f, 0f);
        track.groundBack = part("GroundBack", 8f, 0f);
        track.groundBackWall = part("GroundBackWall", 12f, 0f);
        // The stand repeats every 10 units and carries two crowd positions, at z -2 and +2.
        var stand = new TrackArtGenerator.DetailedTilePart { go = part("Stand", 14f, 0f), tileSize = 10f, generateCrowd = true, crowdPositions = new[] { new Vector3(0f, 1f, -2f), new Vector3(0f, 1f, 2f) } };
        track.backgroundRow1 = new[] { stand };
        track.backgroundRow1Platform = new[] { new TrackArtGenerator.DetailedTilePart { go = part("Platform", 16f, 2f), tileSize = 10f } };
        track.backgroundRoof = new[] { new TrackArtGenerator.DetailedTilePart { go = part("Roof", 18f, 8f), tileSize = 10f } };
    }

    // ---- Prefabs ----

    public static void RegisterPrefabs()
    {
        // Each registration stores a builder to run when the path is loaded. Build's own
        // Instantiate of "Athletes/Athlete" depends on this entry.
        Resources.RegisterPrefab("Athletes/Athlete", () => BuildAthlete<Athlete>().gameObject);
        Resources.RegisterPrefab("Bullets/Bullet", () => BulletPrefab(false));
        Resources.RegisterPrefab("Bullets/RayBullet", () => BulletPrefab(true));
        // Each weapon in WeaponList.json gets two paths, "Weapons/NAME" and
        // "LegAttachmentWeapons/NAME".
        foreach (WeaponData weapon in Weapons())
        {
            // A fresh local per iteration means each lambda keeps its own weapon's name.
            string name = weapon.weaponResource;
            Resources.RegisterPrefab("Weapons/" + name, () => GunPrefab(name));
            Resources.RegisterPrefab("LegAttachmentWeapons/" + name, () =>
            {
                AthleteLegGun leg = Scenes.Make<AthleteLegGun>(name);
                // The leg gun art sits 0.1 to the side of its root.
                leg.gunObject = Art("LegGunArt", leg.transform, 0.1f, 0f).gameObject;
                leg.lockedMaterial = Material();
                leg.unlockedMaterial = Material();
                return leg.gameObject;
            });
        }
        // Art with no parent lands on the Default layer.
        Resources.RegisterPrefab("EventObjects/ScrapHoming", () => Art("ScrapHoming", null).gameObject.AddComponent<ScrapHoming>().gameObject);
        Resources.RegisterPrefab("EventObjects/DeathHit", () => Scenes.Make<ParticleSystem>("DeathHit").gameObject);
        Resources.RegisterPrefab("EventObjects/ExplotionFX", ExplotionFxPrefab);
        Resources.RegisterPrefab("EventObjects/GunSmokeTrail", () =>
        {
            GameObject trail = Scenes.Make("GunSmokeTrail");
            // The smoke trail line has 8 points.
            trail.AddComponent<LineRenderer>().positionCount = 8;
            trail.AddComponent<SmokeTrail>();
            return trail.AddComponent<GunSmokeTrail>().gameObject;
        });
        Resources.RegisterPrefab("EventObjects/AmmoBulletShellEX", () =>
        {
            // Ui puts the shell on layer 5 even with no parent.
            AmmoBulletShellEX shell = Ui("AmmoBulletShellEX", null).AddComponent<AmmoBulletShellEX>();
            // The jump curve rises to 1 at half time and ends at -2.
            shell.jumpAnimationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, -2f));
            // There is one BulletData per GunType name, so this count follows the enum, while
            // BuildAmmo uses its six fixed counts.
            shell.bulletsData = Enum.GetNames(typeof(Ammo.GunType)).Select(n => new AmmoBulletShellEX.BulletData { bulletGO = Ui("Shell" + n, shell.transform), spawnParticles = new ParticleSystem[0] }).ToArray();
            return shell.gameObject;
        });
        Resources.RegisterPrefab("EventObjects/ShootTargetShards", () =>
        {
            GameObject shards = Scenes.Make("ShootTargetShards");
            // The shards sit at x 0, 0.3 and 0.6 and are kinematic. GetChild(i) is the shard just
            // made, since nothing else is added under the root inside the loop.
            for (int i = 0; i < 3; i++)
            {
                Scenes.Make<Rigidbody>("Shard" + i, shards.transform, new Vector3(0.3f * i, 0f, 0f)).isKinematic = true;
                Art("ShardArt", shards.transform.GetChild(i));
            }
            return shards.AddComponent<ShootingTargetShards>().gameObject;
        });
        Resources.RegisterPrefab("EventObjects/WaterSplashFX", () =>
        {
            WaterSplashFX splash = Scenes.Make<WaterSplashFX>("WaterSplashFX");
            splash.impactTransform = Art("Impact", splash.transform).transform;
            // Both impact curves are the same AnimationCurve object.
            splash.impactCurveY = splash.impactCurveXZ = Curve();
            splash.bigImpactSize = new Vector2(1f, 3f);
            splash.smallImpactSize = new Vector2(0.5f, 1.5f);
            splash.particleSystems = new[] { Scenes.Make<ParticleSystem>("Splash", splash.transform) };
            // The big and small particle lists share one empty array.
            splash.bigParticleSystems = splash.smallParticleSystems = new ParticleSystem[0];
            return splash.gameObject;
        });
        Resources.RegisterPrefab("EventObjects/EventEmblem", () =>
        {
            EventEmblem emblem = Ui("EventEmblem", null).AddComponent<EventEmblem>();
            emblem.eventIconBgRenderer = Art("EmblemBg", emblem.transform);
            emblem.eventIconBackRenderer = Art("EmblemBack", emblem.transform);
            // There is one icon for every EventName value, named after it, e.g. "HurdlesIcon",
            // each with a white background colour.
            emblem.eventIcons = ((GameController.EventName[])Enum.GetValues(typeof(GameController.EventName)))
                .Select(e => new EventEmblem.EventIcon { eventName = e, icon = Art(e + "Icon", emblem.transform).gameObject, bgColor = Color.white }).ToArray();
            return emblem.gameObject;
        });
        Resources.RegisterPrefab("EventObjects/WeaponSelectItem", WeaponSelectItemPrefab);
        Resources.RegisterPrefab("BackgroundObjects/Crowd/CrowdCharacter", () =>
        {
            CrowdCharacter character = Scenes.Make<CrowdCharacter>("CrowdCharacter");
            character.characterRotationTrans = Scenes.Make("Body", character.transform).transform;
            character.handsRotationTrans = Scenes.Make("Hands", character.characterRotationTrans).transform;
            character.bodyVariationParent = Scenes.Make("BodyVariations", character.characterRotationTrans).transform;
            character.handVariationParent = Scenes.Make("HandVariations", character.handsRotationTrans).transform;
            // Each crowd character gets two body variations and two hand variations.
            for (int i = 0; i < 2; i++)
            {
                Art("BodyVariation" + i, character.bodyVariationParent);
                Art("HandVariation" + i, character.handVariationParent);
            }
            return character.gameObject;
        });
        // A height of 0 makes Obstacle use its default 1-unit box.
        Resources.RegisterPrefab("CourseObjects/Obstacles/FlyingObstacle", () => Obstacle("FlyingObstacle", null, 0f, 0f).gameObject);
        RegisterHurdlesPrefabs();
        RegisterHighJumpPrefabs();
        RegisterLongJumpPrefabs();
        RegisterShootingPrefabs();
        RegisterHorizontalBarsPrefabs();
        RegisterDivingPrefabs();
    }

    [Serializable]
    class WeaponList
    {
        public WeaponData[] weapons;
    }

    static WeaponData[] Weapons()
    {
        // The list file must hold a JSON object with a "weapons" array, because JsonUtility cannot
        // read a bare top-level array. The file is read again on every call.
        return JsonUtility.FromJson<WeaponList>(File.ReadAllText(Path.Combine(Resources.Root, "WeaponList.json"))).weapons;
    }

    // The athlete: body, collider and controls on the root; gun holder, feet, triggers, ragdoll bones, IK and laser below.
    public static T BuildAthlete<T>() where T : Athlete
    {
        GameObject root = Scenes.Make("Athlete");
        // Layer 9 is one of the layers the ragdoll and bullet layers ignore in Build.
        root.layer = PlayerLayer;
        Rigidbody body = root.AddComponent<Rigidbody>();
        // Freezing z keeps the athlete in its lane. Only z rotation stays free, so it tilts within
        // the x–y plane the track runs along.
        body.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
        BoxCollider box = root.AddComponent<BoxCollider>();
        box.size = new Vector3(0.6f, 1.8f, 0.6f);
        // The box is 1.8 tall and centred 0.9 up, so it spans from the root's y 0 to 1.8.
        box.center = new Vector3(0f, 0.9f, 0f);
        // The athlete floats once a pool lets it in (Athlete.EntersWater turns it on).
        Floating floating = root.AddComponent<Floating>();
        floating.enabled = false;
        floating.waterSettings = new Floating.Settings();
        // Buoyancy acts one unit above the root.
        floating.buoyancyCentreOffset = Vector3.up;
        // Each of the 16 clips only holds x scale at 1 (see Anim), so each one gives the animation
        // a named state of a set length.
        Animation anim = Anim(root, ("IdleJogg", 0.8f), ("Run_copy", 0.6f), ("CannonEnter", 0.5f), ("StartBlockIdle", 1f), ("StartBlockReady", 0.5f),
            ("StartBlockReadyIdle", 1f), ("StationaryIdle", 1f), ("StationaryReady", 0.5f), ("StationaryReadyIdle", 1f), ("SlowStartIdle", 1f),
            ("SlowStartReady", 0.5f), ("SlowStartReadyIdle", 1f), ("PerfectLanding", 0.8f), ("PerfectLandingSuccess", 1f),
            ("PerfectLandingSuccessLoop", 1f), ("RunSuccessLoop", 0.6f));
        T athlete = root.AddComponent<T>();
        AthleteAnimator animator = root.AddComponent<AthleteAnimator>();
        RagdollTransition ragdoll = root.AddComponent<RagdollTransition>();
        Transform t = root.transform;
        athlete.centerJoint = Scenes.Make("CenterJoint", t, new Vector3(0f, 1f, 0f)).transform;
        athlete.gunHolder = Scenes.Make("GunHolder", t, new Vector3(0f, 1f, 0f)).transform;
        // The gun holder sits 1 up, level with the centre joint, and is turned (70, -90, 0).
        athlete.gunHolder.localRotation = Quaternion.Euler(70f, -90f, 0f);
        // Index 0 is the left foot at z -0.1 and index 1 the right at z +0.1, both 0.05 up. The
        // leg gun holders hang under them.
        athlete.feet = new[] { Scenes.Make("LFoot", t, new Vector3(0f, 0.05f, -0.1f)).transform, Scenes.Make("RFoot", t, new Vector3(0f, 0.05f, 0.1f)).transform };
        athlete.lLegGunHolder = Scenes.Make("LLegGunHolder", athlete.feet[0]).transform;
        athlete.rLegGunHolder = Scenes.Make("RLegGunHolder", athlete.feet[1]).transform;
        // The ground trigger sits 0.05 up. The boost trigger sits 0.5 up and starts off.
        athlete.groundTrigger = Trigger("GroundTrigger", t, 0.05f);
        athlete.boostTrigger = Trigger("BoostTrigger", t, 0.5f);
        athlete.boostTrigger.gameObject.SetActive(false);
        athlete.speedParticles = Scenes.Make<ParticleSystem>("SpeedParticles", t);
        athlete.boostParticles = Scenes.Make<ParticleSystem>("BoostParticles", t);
        athlete.gunSmokeParticles = Scenes.Make<ParticleSystem>("GunSmoke", athlete.feet[0]);
        athlete.hitSmokeParticles = Scenes.Make<ParticleSystem>("HitSmoke", t);
        AthleteOutfitAppearance outfit = root.AddComponent<AthleteOutfitAppearance>();
        outfit.athleteOutfitData = Resources.Load<AthleteOutfitsScriptableObject>("AthleteShirtsData");
        outfit.shirtObject = Art("Shirt", t, 0f, 1.3f).gameObject;
        outfit.pantsObject = Art("Pants", t, 0f, 0.7f).gameObject;
        outfit.bodyInstanceGroup = Scenes.Make("Attachments", t).transform;
        outfit.attachments = new System.Collections.Generic.List<GameObject>();
        // The shirt and pants renderers count as the body's visible parts.
        athlete.bodyVisualObjects = new[] { outfit.shirtObject, outfit.pantsObject };
        LoadAthleteHeadAppearance face = root.AddComponent<LoadAthleteHeadAppearance>();
        face.skinRenderer = Art("Skin", t, 0f, 1.6f);
        face.headInstanceGroup = Scenes.Make("Head", t, new Vector3(0f, 1.8f, 0f)).transform;
        AthleteAppearance appearance = root.AddComponent<AthleteAppearance>();
        appearance.autoLoad = true;
        appearance.athleteOutfitAppearance = outfit;
        appearance.loadAthleteHeadAppearance = face;

        // Ragdoll bones: kinematic bodies with joints until the athlete goes limp or falls apart.
        Transform bones = Scenes.Make("Ragdoll", t).transform;
        // The pelvis is the only bone with no joint. Every other bone is joined to the one passed
        // as connected: spine and thighs to the pelvis, head and arms to the spine, shins to
        // thighs.
        Rigidbody pelvis = Bone("pelvis", bones, null, 0f, 1f, 0.35f, 0.25f);
        Rigidbody spine = Bone("spine", pelvis.transform, pelvis, 0f, 0.25f, 0.4f, 0.5f);
        Rigidbody head = Bone("head", spine.transform, spine, 0f, 0.45f, 0.25f, 0.25f);
        Rigidbody lArm = Bone("lArm", spine.transform, spine, -0.3f, 0.1f, 0.12f, 0.5f);
        Rigidbody rArm = Bone("rArm", spine.transform, spine, 0.3f, 0.1f, 0.12f, 0.5f);
        Rigidbody lThigh = Bone("lThigh", pelvis.transform, pelvis, -0.1f, -0.3f, 0.15f, 0.45f);
        Rigidbody lShin = Bone("lShin", lThigh.transform, lThigh, 0f, -0.45f, 0.12f, 0.45f);
        Rigidbody rThigh = Bone("rThigh", pelvis.transform, pelvis, 0.1f, -0.3f, 0.15f, 0.45f);
        Rigidbody rShin = Bone("rShin", rThigh.transform, rThigh, 0f, -0.45f, 0.12f, 0.45f);
        ragdoll.ragdollRootTransform = bones;
        ragdoll.playerAnimation = anim;
        ragdoll.pelvisTransform = pelvis.transform;
        // The anchor is a kinematic body at the pelvis height of 1.
        ragdoll.pelvisFixedJointParent = Scenes.Make<Rigidbody>("PelvisAnchor", t, new Vector3(0f, 1f, 0f));
        ragdoll.pelvisFixedJointParent.isKinematic = true;
        ragdoll.animationJoints = new[] { pelvis, spine, head, lArm, rArm, lThigh, lShin, rThigh, rShin }.Select(b => b.transform).ToArray();
        ragdoll.groundLayerMask = LayerMask.GetMask("Ground");
        // Head, arms and thighs can fall apart. Shins stay joined to thighs, and the spine to the
        // pelvis.
        ragdoll.fallApartCharacterJoints = new[] { head, lArm, rArm, lThigh, rThigh }.Select(b => b.GetComponent<CharacterJoint>()).ToArray();
        ragdoll.ragdollPhysicMaterial = new PhysicMaterial { bounciness = 0.2f };
        ragdoll.lShoulderAngle = Scenes.Make("lShoulderAngle", spine.transform, new Vector3(-0.2f, 0.25f, 0f)).transform;
        ragdoll.rShoulderAngle = Scenes.Make("rShoulderAngle", spine.transform, new Vector3(0.2f, 0.25f, 0f)).transform;
        ragdoll.lAnkle = Scenes.Make("lAnkle", lShin.transform, new Vector3(0f, -0.45f, 0f)).transform;
        ragdoll.rAnkle = Scenes.Make("rAnkle", rShin.transform, new Vector3(0f, -0.45f, 0f)).transform;

        animator.ragdollTransitionScript = ragdoll;
        animator.playerAnimation = anim;
        animator.shoulderSpinJoints = new[] { lArm, rArm };
        animator.limbsTowardsGroundJoints = new[] { lShin, rShin, lArm, rArm };
        animator.lShootLegRigidbodys = new[] { lThigh, lShin };
        animator.rShootLegRigidbodys = new[] { rThigh, rShin };
        // There is one curve set, and only the right hip uses a straight line from 0 to 0.5.
        animator.shootLegCurves = new[] { new AthleteAnimator.ShootLegCurves { lHip = Curve(), lKnee = Curve(), rHip = AnimationCurve.Linear(0f, 0f, 1f, 0.5f), rKnee = Curve() } };
        animator.lGunSmokeTrailParent = Scenes.Make("LSmokeTrail", athlete.feet[0]).transform;
        animator.rGunSmokeTrailParent = Scenes.Make("RSmokeTrail", athlete.feet[1]).transform;

        LaserCrosshair laser = Scenes.Make<LaserCrosshair>("LaserCrosshair", t, new Vector3(0f, 1f, 0f));
        laser.athlete = athlete;
        laser.playerPelvisJoint = pelvis.transform;
        laser.groundLayerMask = LayerMask.GetMask("Ground");
        laser.scaleObject = Scenes.Make("LaserScale", laser.transform).transform;
        laser.laserRenderer = Art("Laser", laser.scaleObject);
        Renderer scope = Art("LaserScope", laser.scaleObject);
        scope.gameObject.SetActive(false);
        // The scope renderer is listed under saveId 6 and starts inactive.
        laser.equipment = new[] { new LaserCrosshair.LaserEquipment { saveId = 6, laserRenderer = scope } };
        animator.laserCrosshair = laser;

        AthleteIK ik = Scenes.Make<AthleteIK>("AthleteIK", t);
        athlete.athleteIK = ik;
        ik.athlete = athlete;
        ik.ragdollTransitionScript = ragdoll;
        ik.pelvisRigidbody = pelvis;
        ik.athletSpineJoint = spine.transform;
        ik.elbowTargetsGroup = Scenes.Make("ElbowTargets", ik.transform).transform;
        ik.lArmIK = Scenes.Make("LArmIK", ik.elbowTargetsGroup).transform;
        ik.rArmIK = Scenes.Make("RArmIK", ik.elbowTargetsGroup).transform;
        ik.lHandIkTarget = Scenes.Make("LHandTarget", ik.elbowTargetsGroup).transform;
        ik.rHandIkTarget = Scenes.Make("RHandTarget", ik.elbowTargetsGroup).transform;
        // These two arrays pair by index: left arm, left hand, right arm, right hand. The hand
        // points sit 0.5 down each arm, the arm bone's length.
        ik.armIkTransforms = new[] { ik.lArmIK, ik.lHandIkTarget, ik.rArmIK, ik.rHandIkTarget };
        ik.armRagdollTransforms = new[] { lArm.transform, Scenes.Make("lHand", lArm.transform, new Vector3(0f, -0.5f, 0f)).transform, rArm.transform, Scenes.Make("rHand", rArm.transform, new Vector3(0f, -0.5f, 0f)).transform };

        AthletLandDirt dirt = root.AddComponent<AthletLandDirt>();
        dirt.athlete = athlete;
        dirt.groundLayerMask = LayerMask.GetMask("Ground");
        dirt.dirtPS = Scenes.Make<ParticleSystem>("Dirt", t);
        dirt.skidAudio = root.AddComponent<AudioSource>();
        dirt.skidAudio.clip = Persistent.Clip("skid", 1f);
        AthleteSpeedTrails trails = root.AddComponent<AthleteSpeedTrails>();
        trails.athleteRigidbody = body;
        trails.speedTrails = new[] { Scenes.Make<TrailRenderer>("SpeedTrail", t, new Vector3(0f, 1f, 0f)) };
        trails.trailsColor = Color.white;

        AthleteStencilShadow shadow = root.AddComponent<AthleteStencilShadow>();
        shadow.ragdollTransitionScript = ragdoll;
        shadow.groundLayerMask = LayerMask.GetMask("Ground");
        shadow.shadowObject = Art("StencilShadow", t).gameObject;
        AthleteWaterShadows water = root.AddComponent<AthleteWaterShadows>();
        water.athleteParts = new[] { pelvis.transform, head.transform };
        // Shadows pair with parts by index: pelvis with PelvisWaterShadow, head with
        // HeadWaterShadow.
        water.shadows = new[] { Art("PelvisWaterShadow", t).transform, Art("HeadWaterShadow", t).transform };
        AnimationSoundEvents soundEvents = root.AddComponent<AnimationSoundEvents>();
        // Sound events do not play by themselves here; AthleteSounds uses them as its footstep
        // event.
        soundEvents.autoPlaySound = false;
        root.AddComponent<AthleteSounds>().footstepEvent = soundEvents;
        return athlete;
    }

    static CollisionCallback Trigger(string name, Transform parent, float height)
    {
        // Each trigger is a 0.5 × 0.2 × 0.5 box at the given height on the athlete's root.
        CollisionCallback callback = Scenes.Make<CollisionCallback>(name, parent, new Vector3(0f, height, 0f));
        BoxCollider box = callback.gameObject.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(0.5f, 0.2f, 0.5f);
        return callback;
    }

    static Rigidbody Bone(string name, Transform parent, Rigidbody connected, float x, float y, float width, float length)
    {
        GameObject bone = Scenes.Make(name, parent, new Vector3(x, y, 0f));
        bone.layer = RagdollLayer;
        Rigidbody body = bone.AddComponent<Rigidbody>();
        // Bones start kinematic at a mass of 0.1, with colliders off, so they follow the animation
        // until the ragdoll takes over.
        body.isKinematic = true;
        body.mass = 0.1f;
        BoxCollider box = bone.AddComponent<BoxCollider>();
        box.size = new Vector3(width, length, width);
        box.enabled = false;
        // Only joined bones get a CharacterJoint and a disabled impact sound; the pelvis gets
        // neither.
        if (connected != null)
        {
            bone.AddComponent<CharacterJoint>().connectedBody = connected;
            bone.AddComponent<SoundOnPhysicsImpact>().enabled = false;
        }
        return body;
    }

    // A gun from the weapon list: its class and ammo row by name, bullets, muzzle flash and sound.
    static GameObject GunPrefab(string name)
    {
        // Matching is case-insensitive. A name with neither word is a handgun firing plain
        // Bullets. "machine" alone gives an automatic machine gun firing RayBullets.
        bool shotgun = name.IndexOf("shotgun", StringComparison.OrdinalIgnoreCase) >= 0;
        bool machine = name.IndexOf("machine", StringComparison.OrdinalIgnoreCase) >= 0;
        GameObject go = Scenes.Make(name);
        Gun gun = shotgun ? go.AddComponent<Shotgun>() : go.AddComponent<Gun>();
        Art("GunArt", go.transform);
        gun.muzzleFlash = Scenes.Make<ParticleSystem>("MuzzleFlash", go.transform);
        gun.muzzleFlashPS = new ParticleSystem[0];
        gun.ammotype = shotgun ? Ammo.GunType.shotgun : machine ? Ammo.GunType.machinegun : Ammo.GunType.handgun;
        // The sound id is the ammo type's name plus "Shot", e.g. "shotgunShot" or "handgunShot".
        gun.soundId = gun.ammotype + "Shot";
        gun.bulletPrefab = Resources.Load<Bullet>(machine ? "Bullets/RayBullet" : "Bullets/Bullet");
        if (shotgun)
        {
            // FromJsonOverwrite sets only the serialized field named recoil, to 14 here and 4 for
            // machine guns, and leaves the rest of the gun as it is.
            JsonUtility.FromJsonOverwrite("{\"recoil\":14}", gun);
            gun.maxRecoilSpeed = 12f;
            gun.shakeForce = 0.2f;
        }
        if (machine)
        {
            JsonUtility.FromJsonOverwrite("{\"recoil\":4}", gun);
            gun.automatic = true;
            gun.repeatInterval = 0.1f;
            gun.repeatIntervalOffsetOnTitlesScreen = 0.1f;
            gun.automaticAthleteRotation = 300f;
            gun.smokeTrailDuration = 0.2f;
            // Machine guns also get a looping audio source with the "machinegunLoop" clip.
            gun.loopingAudio = go.AddComponent<LoopingAudio>();
            gun.loopingAudio.source = go.AddComponent<AudioSource>();
            gun.loopingAudio.source.clip = Persistent.Clip("machinegunLoop", 1f);
        }
        return go;
    }

    static GameObject BulletPrefab(bool raycast)
    {
        Bullet bullet = Scenes.Make<Bullet>(raycast ? "RayBullet" : "Bullet");
        // Bullets sit on layer 2, have no gravity, and use a 0.1-radius trigger sphere.
        bullet.gameObject.layer = BulletLayer;
        bullet.body = bullet.gameObject.AddComponent<Rigidbody>();
        bullet.body.useGravity = false;
        SphereCollider sphere = bullet.gameObject.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = 0.1f;
        bullet.speed = 40f;
        bullet.bulletArt = Art("BulletArt", bullet.transform).gameObject;
        bullet.bulletTrailParticles = new ParticleSystem[0];
        bullet.bulletTrail = Scenes.Make<TrailRenderer>("BulletTrail", bullet.transform);
        // "BulletHit" names one of the systems ParticlesManager makes, and each hit asks for
        // between 3 and 6 particles.
        bullet.hitParticles = new[] { new Bullet.ParticlesManagerData { particleName = "BulletHit", emissionRange = new Vector2(3f, 6f) } };
        bullet.raycastBullet = raycast;
        bullet.rayBulletMask = LayerMask.GetMask("Default", "Ground");
        // Ray bullets also get a line renderer and are destroyed after a 0.1 s delay.
        if (raycast)
        {
            bullet.bulletLine = Scenes.Make<LineRenderer>("BulletLine", bullet.transform);
            bullet.destroyDelay = 0.1f;
        }
        return bullet.gameObject;
    }

    static GameObject ExplotionFxPrefab()
    {
        ExplotionFX fx = Scenes.Make<ExplotionFX>("ExplotionFX");
        fx.bigSmokeFX = Scenes.Make<ParticleSystem>("BigSmoke", fx.transform);
        fx.sparksFX = Scenes.Make<ParticleSystem>("Sparks", fx.transform);
        fx.effectShadowScript = Scenes.Make<EffectShadow>("Shadow", fx.transform);
        fx.effectShadowScript.shadowObject = Art("ShadowArt", fx.effectShadowScript.transform).transform;
        fx.effectShadowScript.scaleCurve = Curve();
        fx.explotionTrailsScript = Scenes.Make<ExplotionTrails>("Trails", fx.transform);
        fx.explotionTrailsScript.upForceRange = new Vector2(5f, 10f);
        fx.explotionTrailsScript.forwardForceRange = new Vector2(-3f, 3f);
        fx.explotionTrailsScript.shardsScale = Vector2.one;
        // The explosion trails get two shards, each with a drag of 2 and a trail.
        for (int i = 0; i < 2; i++)
        {
            GameObject shard = Scenes.Make("Shard" + i, fx.explotionTrailsScript.transform);
            shard.AddComponent<Rigidbody>().drag = 2f;
            shard.AddComponent<TrailRenderer>().sharedMaterial = Material();
        }
        return fx.gameObject;
    }

    static GameObject WeaponSelectItemPrefab()
    {
        WeaponSelectItem item = Ui("WeaponSelectItem", null).AddComponent<WeaponSelectItem>();
        // The item is clickable over a 4×3 box with no label or click, and pushing does not offset
        // its position.
        AnimatedButton button = Clickable<AnimatedButton>(item.gameObject, new Vector3(4f, 3f, 0.2f), null, null);
        button.usePositionOffsetForPush = false;
        // The trigger is an InspectorCall that calls the item's "OnPressed" method by name.
        InspectorCall press = item.gameObject.AddComponent<InspectorCall>();
        press.target = item;
        press.method = "OnPressed";
        button.trigger = press;
        item.iconHolder = Ui("IconHolder", item.transform);
        item.weaponArtGroup = Ui("WeaponArt", item.iconHolder.transform).transform;
        item.lockedWeaponMaterail = Material();
        item.consumableCounter = Text("ConsumableCounter", item.transform, 0f, -1.5f);
        // The locked and reload notifications both sit at (1.5, 1) on the item, so they overlap.
        item.lockedNotification = Notification("Locked", item.transform, "LOCKED");
        item.reloadNotification = Notification("Reload", item.transform, "RELOAD");
        return item.gameObject;
    }

    static ButtonNotification Notification(string name, Transform parent, string text)
    {
        ButtonNotification notification = Ui(name + "Notification", parent, 1.5f, 1f).AddComponent<ButtonNotification>();
        notification.iconTransform = Text(name + "Icon", notification.transform, 0f, 0f, text).transform;
        notification.bgTransform = Ui(name + "Bg", notification.transform).transform;
        return notification;
    }

    // A deadly obstacle: a trigger box with FailTrigger, standing on the ground.
    static FailTrigger Obstacle(string name, Transform parent, float x, float height)
    {
        FailTrigger fail = Scenes.Make<FailTrigger>(name, parent, new Vector3(x, 0f, 0f));
        BoxCollider box = fail.gameObject.AddComponent<BoxCollider>();
        box.isTrigger = true;
        // A height of 0 or less gives a 1-unit box. The centre is half the height, so the box
        // stands on y 0; height 2 gives size 2, centre 1, and art at y 1.
        box.size = new Vector3(0.3f, height > 0f ? height : 1f, 1f);
        box.center = new Vector3(0f, box.size.y * 0.5f, 0f);
        Art(name + "Art", fail.transform, 0f, box.center.y);
        return fail;
    }

}
