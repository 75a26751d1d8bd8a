// The "menu" scene: the title logo, the title athletes, the main menu buttons and the settings panel, run by
// MainMenu and SettingsMenu; buttons call their handlers through EventTrigger entries, as wired in the inspector.
using System;
using System.Collections.Generic;
using IAP;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public static class MenuScene
{
    /// <summary>
    /// Builds the menu scene. The camera comes first so that it can be passed to BuildServices as
    /// the touch camera. Each later step fills fields on MainMenu or SettingsMenu, so all of these
    /// objects exist before the first frame.
    /// </summary>
    public static void Build()
    {
        // The orthographic size 10 is a half-height of 10 world units, so the camera shows y from
        // -10 to 10. Every fixed position below, from y -8 to y 8, fits inside that range.
        Camera cam = Scenes.MakeCamera("MenuCamera", true, 10f);
        Persistent.Build();
        // The cam argument becomes TouchControls' only touch camera, so touches on the button
        // colliders are ray-cast through this camera.
        Persistent.BuildServices(cam);
        Scenes.Make<SetFrameRate>("SetFrameRate");

        MainMenu menu = Scenes.Make<MainMenu>("MainMenu");
        menu.championships = Resources.Load<ChampionshipDefinitions>("ChampionshipDefinitions");
        menu.equipmentManager = Resources.Load<EquipmentDataManager>("EquipmentDataManager");
        menu.debugUI = Scenes.Make("DebugUI");
        // The debug UI object exists but starts hidden.
        menu.debugUI.SetActive(false);

        SettingsMenu settings = Scenes.Make<SettingsMenu>("SettingsMenu");
        settings.mainMenu = menu;
        settings.titleTrans = Scenes.Make("Title", null, new Vector3(0f, 4f, 0f)).transform;
        // The logo is made under the Title transform at y 4, so the logo moves with
        // settings.titleTrans.
        menu.animatedTitleLogo = TitleLogo(settings.titleTrans);
        // The play button is made with Touchable rather than Button. That gives it a collider and
        // a click entry but no TextMeshPro of its own; its label is the child text set as ArtGroup
        // below.
        settings.playButton = Touchable<AnimatedButtonNode>("PlayButton", null, new Vector3(0f, -2f, 0f), menu.OnStartButton);
        settings.playButton.buttonAnimationNode = settings.playButton.gameObject.AddComponent<Animation>();
        // Each legacy clip is loaded from Resources/ButtonAnimations and added under its own name,
        // so the button's Animation can play it by that name.
        foreach (string clip in new[] { "Init", "PressDown", "Release", "PressConfirm" })
            settings.playButton.buttonAnimationNode.AddClip(Resources.Load<AnimationClip>("ButtonAnimations/" + clip), clip);
        Scenes.Make("button_joint", settings.playButton.transform);
        settings.playButton.ArtGroup = Text("PlayLabel", settings.playButton.transform, Vector3.zero, "PLAY").transform;
        settings.settingsButton = Button("SettingsButton", null, new Vector3(-8f, -6f, 0f), "SETTINGS", settings.Activate);
        // One button object is stored in two fields: the settings leaderboardButton and the menu
        // leaderboardsButton.
        settings.leaderboardButton = menu.leaderboardsButton = Button("LeaderboardsButton", null, new Vector3(0f, -6f, 0f), "LEADERBOARDS", menu.OnLeaderboardsButton);
        settings.rateButton = Button("RateButton", null, new Vector3(8f, -6f, 0f), "RATE", menu.OnRateButton);
        // Only the settings and rate buttons are listed here; the leaderboards and play buttons
        // are not.
        menu.buttonsToActivate = new[] { settings.settingsButton, settings.rateButton };

        // This is a box behind the panel. At z 5 it is farther from the camera (z -10) than the
        // panel's buttons (z 0). At 40 by 25 it is taller than the 20-unit view height.
        settings.bgCollider = Scenes.Make("SettingsBackground", null, new Vector3(0f, 0f, 5f));
        settings.bgCollider.AddComponent<BoxCollider>().size = new Vector3(40f, 25f, 1f);
        settings.bgCollider.SetActive(false);
        settings.holder = Scenes.Make("SettingsPanel");
        Transform panel = settings.holder.transform;
        // Toggle returns the "On" mark, not the button, so musicToggle holds the MusicOn text
        // object.
        settings.musicToggle = Toggle("MusicToggle", panel, new Vector3(-6f, 4f, 0f), "MUSIC", settings.MusicToggle);
        settings.blurToggle = Toggle("BlurToggle", panel, new Vector3(-6f, 2f, 0f), "BLUR", settings.BlurToggle);
        // blurSettingDisplay is an empty text 3 units to the right of the blur-level button, and
        // it is a child of that button.
        settings.blurSettingDisplay = Text("BlurLevel", Button("BlurLevelButton", panel, new Vector3(-6f, 0f, 0f), "BLUR LEVEL", settings.BlurToggleMulti).transform, new Vector3(3f, 0f, 0f), "");
        settings.notifToggle = Toggle("NotificationsToggle", panel, new Vector3(-6f, -2f, 0f), "NOTIFICATIONS", settings.NotificationToggle);
        Button("CreditsButton", panel, new Vector3(6f, 4f, 0f), "CREDITS", settings.CreditsButton);
        Button("EraseButton", panel, new Vector3(6f, 2f, 0f), "ERASE PROGRESS", settings.OpenEraseDialog);
        Button("RestoreButton", panel, new Vector3(6f, 0f, 0f), "RESTORE PURCHASES", settings.RestorePurchases);
        settings.holder.SetActive(false);
        settings.creditsHolder = Text("Credits", null, Vector3.zero, "CREDITS").gameObject;
        settings.creditsHolder.SetActive(false);

        // At z -1 the dialog is nearer the camera than the panel at z 0.
        settings.eraseDialog = Scenes.Make("EraseDialog", null, new Vector3(0f, 0f, -1f));
        // The question text is the animation group. The YES and NO buttons are its children at x
        // -3 and x 3, y -2, so they move with it.
        settings.eraseDialogAnimationGroup = Text("EraseQuestion", settings.eraseDialog.transform, Vector3.zero, "ERASE ALL PROGRESS?").gameObject;
        settings.eraseYesButton = Button("EraseYesButton", settings.eraseDialogAnimationGroup.transform, new Vector3(-3f, -2f, 0f), "YES", settings.OnErasePressed);
        settings.eraseNoButton = Button("EraseNoButton", settings.eraseDialogAnimationGroup.transform, new Vector3(3f, -2f, 0f), "NO", settings.CloseEraseDialog);
        settings.eraseDialog.SetActive(false);
        // At z -2 the fade plane is the nearest of these objects to the camera.
        settings.eraseFade = Scenes.Make<ShaderColorFadeInOut>("EraseFade", null, new Vector3(0f, 0f, -2f));
        settings.eraseFade.gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
        // outColor is white with alpha 0 and inColor is opaque white, so the two colours differ
        // only in alpha, over 0.5 seconds.
        settings.eraseFade.outColor = new Color(1f, 1f, 1f, 0f);
        settings.eraseFade.inColor = Color.white;
        settings.eraseFade.duration = 0.5f;
        settings.eraseFade.gameObject.SetActive(false);

        // The version text sits at the bottom right (14, -8) and the close button at the top right
        // (14, 8). Both start hidden.
        settings.version = Text("VersionText", null, new Vector3(14f, -8f, 0f), "");
        settings.version.gameObject.SetActive(false);
        settings.closeButton = Button("CloseButton", null, new Vector3(14f, 8f, 0f), "CLOSE", settings.Close);
        settings.closeButton.gameObject.SetActive(false);
        settings.purchaser = Scenes.Make<Purchaser>("Purchaser");
        settings.iapLoader = Text("IAPLoader", null, Vector3.zero, "LOADING").gameObject;
        // The loader is a "LOADING" text at the origin carrying the iapLoader component. It starts
        // inactive.
        settings.iapLoader.AddComponent<iapLoader>();
        settings.iapLoader.SetActive(false);

        TitleAthletes();
    }

    public static void RegisterPrefabs()
    {
    }

    /// <summary>
    /// Puts a TextMeshPro on a new object and sets its text, which may be empty.
    /// </summary>
    static TextMeshPro Text(string name, Transform parent, Vector3 position, string text)
    {
        TextMeshPro tmp = Scenes.Make<TextMeshPro>(name, parent, position);
        tmp.text = text;
        return tmp;
    }

    // A touch button whose PointerClick trigger entry calls onClick.
    static T Touchable<T>(string name, Transform parent, Vector3 position, UnityAction onClick) where T : NorreTo.Button
    {
        T button = Scenes.Make<T>(name, parent, position);
        // The 4 by 1.5 box is what a touch ray can hit. Every Touchable gets the same size,
        // whatever its label.
        button.gameObject.AddComponent<BoxCollider>().size = new Vector3(4f, 1.5f, 1f);
        button.trigger = button.gameObject.AddComponent<EventTrigger>();
        var entry = new EventTrigger.Entry();
        // The listener ignores the event data and calls onClick with no arguments.
        entry.callback.AddListener(data => onClick());
        button.trigger.triggers.Add(entry);
        return button;
    }

    /// <summary>
    /// Unlike the play button, the label TextMeshPro goes on the button object itself.
    /// </summary>
    static AnimatedButton Button(string name, Transform parent, Vector3 position, string label, UnityAction onClick)
    {
        AnimatedButton button = Touchable<AnimatedButton>(name, parent, position, onClick);
        button.gameObject.AddComponent<TextMeshPro>().text = label;
        return button;
    }

    // A toggle button; its "ON" mark (e.g. MusicOn) is the object the settings code shows and hides.
    static GameObject Toggle(string name, Transform parent, Vector3 position, string label, UnityAction onClick)
    {
        return Text(name.Replace("Toggle", "On"), Button(name, parent, position, label, onClick).transform, new Vector3(3f, 0f, 0f), "ON").gameObject;
    }

    static TitleLogoAnimation TitleLogo(Transform title)
    {
        TitleLogoAnimation logo = Scenes.Make<TitleLogoAnimation>("TitleLogo", title);
        logo.magGroup = Scenes.Make("Magazine", logo.transform);
        logo.bullets = new GameObject[6];
        for (int i = 0; i < logo.bullets.Length; i++)
            logo.bullets[i] = Scenes.Make("MagazineBullet" + i, logo.magGroup.transform, Quaternion.Euler(0f, 0f, -60f * i) * Vector3.up);
        logo.lines = new[] { Scenes.Make<TrailRenderer>("SpeedLine0", logo.transform, new Vector3(-3f, 1f, 0f)), Scenes.Make<TrailRenderer>("SpeedLine1", logo.transform, new Vector3(3f, -1f, 0f)) };
        // The spin curve eases from 0 to 1 over a time of 0 to 1.
        logo.spinnCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        // The title's words are logo art: blank placeholders.
        logo.runText = Scenes.Make("RunText", logo.transform, new Vector3(-5f, 1f, 0f));
        logo.gunText = Scenes.Make("GunText", logo.transform, new Vector3(5f, 1f, 0f));
        logo.sportsText = Scenes.Make("SportsText", logo.transform, new Vector3(0f, -2f, 0f));
        return logo;
    }

    // The athletes behind the menu: a pool of four, launched from six points (even ones from the left), guns from the weapon list.
    static void TitleAthletes()
    {
        // At z 10 the athletes are behind both the menu at z 0 and the settings background at z 5.
        TitleScreenAthleteSpawner spawner = Scenes.Make<TitleScreenAthleteSpawner>("TitleAthletes", null, new Vector3(0f, 0f, 10f));
        // There is one entry per weapon in the WeaponManager asset, and each entry is that
        // weapon's weaponResource.
        spawner.weapons = Array.ConvertAll(Resources.Load<WeaponManager>("WeaponManager").weapons, w => w.weaponResource);
        spawner.outfits = new[] { "Default", "Red" };
        var outfits = ScriptableObject.CreateInstance<AthleteOutfitsScriptableObject>();
        // Outfit data follows spawner.outfits in the same order. "Red" gets a red shirt and any
        // other outfit a white one. All outfits get blue pants and no attachments.
        outfits.shirtData = Array.ConvertAll(spawner.outfits, o => new AthleteOutfitsScriptableObject.OutfitData { resource = o, shirtColor = o == "Red" ? Color.red : Color.white, pantsColor = Color.blue, attachments = new GameObject[0] });
        spawner.athletes = new TitleScreenAthlete[4];
        for (int i = 0; i < spawner.athletes.Length; i++)
            spawner.athletes[i] = TitleAthlete("TitleAthlete" + i, spawner.transform, outfits);
        spawner.spawnPoints = new TitleScreenSpawnPoint[6];
        for (int i = 0; i < spawner.spawnPoints.Length; i++)
        {
            bool fromLeft = i % 2 == 0;
            // Even i starts at x -20 and odd i at x 20. The height is -8 + i, so y runs from -8 to
            // -3.
            TitleScreenSpawnPoint point = spawner.spawnPoints[i] = Scenes.Make<TitleScreenSpawnPoint>("SpawnPoint" + i, spawner.transform, new Vector3(fromLeft ? -20f : 20f, -8f + i, 0f));
            // Right-side points are turned 180 degrees about y so that they face the other way
            // from the left-side ones.
            point.transform.localRotation = Quaternion.Euler(0f, fromLeft ? 0f : 180f, 0f);
            point.shootBelowY = -6f + i * 0.5f;
            // For example, with i = 3: x 20, y -5, shootBelowY -4.5, velocity (5.5, 8, 360), and
            // recoil is not ignored. Points 0 and 1 get a z of 0 instead of 360, and points 4 and
            // 5 ignore recoil.
            point.moveVelocity = new Vector3(4f + i * 0.5f, 8f, i < 2 ? 0f : 360f);
            point.ignoreRecoil = i >= 4;
        }
    }

    static TitleScreenAthlete TitleAthlete(string name, Transform parent, AthleteOutfitsScriptableObject outfits)
    {
        TitleScreenAthlete athlete = Scenes.Make<TitleScreenAthlete>(name, parent);
        // Components added after this line get their Awake only when the object is activated, so
        // their fields below are already set by then.
        athlete.gameObject.SetActive(false);
        athlete.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        Transform t = athlete.transform;
        athlete.centerJoint = Scenes.Make("Pelvis", t, new Vector3(0f, 1f, 0f)).transform;
        // The gun holder is 0.3 forward of centre at chest height and turned 90 degrees about x.
        athlete.gunHolder = Scenes.Make("GunHolder", t, new Vector3(0.3f, 1.2f, 0f)).transform;
        athlete.gunHolder.localRotation = Quaternion.Euler(90f, 0f, 0f);
        athlete.lLegGunHolder = Scenes.Make("LeftLegGunHolder", t, new Vector3(-0.15f, 0.4f, 0f)).transform;
        athlete.rLegGunHolder = Scenes.Make("RightLegGunHolder", t, new Vector3(0.15f, 0.4f, 0f)).transform;
        athlete.feet = new[] { Scenes.Make("LeftFoot", t, new Vector3(-0.15f, 0f, 0f)).transform, Scenes.Make("RightFoot", t, new Vector3(0.15f, 0f, 0f)).transform };
        AthleteOutfitAppearance outfit = athlete.gameObject.AddComponent<AthleteOutfitAppearance>();
        outfit.athleteOutfitData = outfits;
        outfit.shirtObject = Scenes.Make("Shirt", t, new Vector3(0f, 1.3f, 0f));
        outfit.pantsObject = Scenes.Make("Pants", t, new Vector3(0f, 0.7f, 0f));
        outfit.shirtObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
        outfit.pantsObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
        // The athlete's own transform is the outfit's body instance group.
        outfit.bodyInstanceGroup = t;
        outfit.attachments = new List<GameObject>();
        athlete.appearance = athlete.gameObject.AddComponent<AthleteAppearance>();
        athlete.appearance.athleteOutfitAppearance = outfit;
        return athlete;
    }
}
