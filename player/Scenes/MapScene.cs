// The "map" scene: the world map (MapController, MapScrolling over the zones and their championships, the player
// marker) seen by the map camera, and the GUI seen by the GUI camera: back and pro switch, scrap counter, level bar
// and level-up window, championship presentation, message box, daily challenge, daily sponsorship, gift box and
// the equipment view. Art is blank; championships from ChampionshipDefinitions, equipment from EquipmentDataManager.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

// An EventTrigger whose click calls a method of a target: a persistent listener set in the inspector, which
// Instantiate points at the copy's own target.
public class InspectorCall : EventTrigger
{
    /// <summary>
    /// The component whose method a click runs; Click sets it to the object passed in as target.
    /// </summary>
    public MonoBehaviour target;
    /// <summary>
    /// Name of a public method with no parameters, looked up on the target's runtime type at each
    /// click.
    /// </summary>
    public string method;

    /// <summary>
    /// Overrides EventTrigger's click handling without calling the base, so for a click only the
    /// named method runs.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData)
    {
        // GetMethod with Type.EmptyTypes matches only a public method taking no parameters. The
        // lookup is repeated on every click, and any return value is discarded.
        target.GetType().GetMethod(method, Type.EmptyTypes).Invoke(target, null);
    }
}

/// <summary>
/// Builds the map scene in code and registers the builders it loads by path. The map camera draws
/// every layer but 5 and the GUI camera only layer 5. The GUI objects reach layer 5 only when the
/// whole Gui tree is moved there at the end of Build.
/// </summary>
public static class MapScene
{
    /// <summary>
    /// Unity's built-in UI layer: the GUI camera renders this layer alone, and the map camera
    /// renders everything else.
    /// </summary>
    const int UiLayer = 5;
    /// <summary>
    /// GUI objects are built around x = 1000, far outside the map borders at ±36, and the GUI
    /// camera sits 10 units in front of this point.
    /// </summary>
    static readonly Vector3 GuiOrigin = new Vector3(1000f, 0f, 0f);
    /// <summary>
    /// Zone centres. Index i matches zoneUnlocks[i], zoneProUnlocks[i] and ChampionshipDefinitions
    /// zone i; all three arrays hold seven entries, and BuildWorldMap walks them by this one's
    /// length.
    /// </summary>
    static readonly Vector2[] zonePositions = { new Vector2(0f, 0f), new Vector2(-24f, 6f), new Vector2(0f, 14f), new Vector2(24f, 6f), new Vector2(-18f, -14f), new Vector2(24f, -10f), new Vector2(2f, -16f) };
    /// <summary>
    /// Condition that opens each zone. Zone 0 needs none; every other condition appears among the
    /// level rewards in BuildLevelManager.
    /// </summary>
    static readonly LevelManager.Reward.Type[] zoneUnlocks = { LevelManager.Reward.Type.none, LevelManager.Reward.Type.unlockUsa, LevelManager.Reward.Type.unlockEurope, LevelManager.Reward.Type.unlockAsia, LevelManager.Reward.Type.unlockSouthAmerica, LevelManager.Reward.Type.unlockSoutheast, LevelManager.Reward.Type.unlockAfrica };
    /// <summary>
    /// Condition for each zone's pro tour; all seven also appear among the level rewards in
    /// BuildLevelManager.
    /// </summary>
    static readonly LevelManager.Reward.Type[] zoneProUnlocks = { LevelManager.Reward.Type.mediterraneanPro, LevelManager.Reward.Type.northAmericaPro, LevelManager.Reward.Type.northEuropePro, LevelManager.Reward.Type.asiaPro, LevelManager.Reward.Type.southAmericaPro, LevelManager.Reward.Type.southeastPro, LevelManager.Reward.Type.AfricaPro };

    /// <summary>
    /// The order of steps matters: persistent objects and both cameras come first, then the world
    /// map, the controller and each GUI part. The move of the Gui tree to the UI layer comes last,
    /// so it covers every GUI object made before it.
    /// </summary>
    public static void Build()
    {
        Persistent.Build();
        Camera mapCam = Scenes.MakeCamera("MapCamera", true, 12f);
        // ~(1 << 5) keeps every layer except 5 in view, so the map camera never draws GUI objects
        // once they are on that layer.
        mapCam.cullingMask = ~(1 << UiLayer);
        Camera guiCam = Scenes.MakeCamera("GuiCamera", true, 5f);
        // Clears any tag MakeCamera set, so a lookup by the MainCamera tag, such as Camera.main,
        // cannot return the GUI camera.
        guiCam.tag = "Untagged";
        // Ten units from the GUI plane at z 0. The GUI layers stacked at negative z lie nearer to
        // it: level-up at -2, message box at -3, gift view at -4.
        guiCam.transform.position = GuiOrigin + new Vector3(0f, 0f, -10f);
        // 1 << 5 = 32, a mask of the UI layer alone.
        guiCam.cullingMask = 1 << UiLayer;
        // Unity renders cameras in increasing depth, so the GUI is drawn over a map camera of
        // lower depth.
        guiCam.depth = 1f;
        // Both cameras are handed over only after their masks, tag and position are set.
        Persistent.BuildServices(guiCam, mapCam);
        // Root of the GUI. The whole tree under it is moved to layer 5 at the end of Build.
        Transform gui = Scenes.Make("Gui", null, GuiOrigin).transform;

        // Built before MapController, so their Start (resting positions) runs before the map's.
        MapScrolling map = BuildWorldMap(mapCam);
        // Top row at y 4.2, shared with the back button, level bar and scrap counter.
        ProModeSwitch proSwitch = Scenes.Make<ProModeSwitch>("ProModeSwitch", gui, new Vector3(0f, 4.2f, 0f));
        // Click reuses the NorreTo.Button it was asked for, so that one component gets both the
        // 2×1 collider and the trigger calling proSwitch.OnButton.
        Click<NorreTo.Button>(proSwitch.gameObject, proSwitch, "OnButton", new Vector3(2f, 1f, 0.2f));
        proSwitch.proIndication = Art("ProIndication", proSwitch.transform).gameObject;
        proSwitch.standardIndication = Art("StandardIndication", proSwitch.transform).gameObject;
        proSwitch.proTween = Scenes.Make("ProTween", proSwitch.transform);
        proSwitch.standardTween = Scenes.Make("StandardTween", proSwitch.transform);

        // A root object outside the Gui tree, so it keeps its layer when the GUI is moved to layer
        // 5.
        MapController mc = Scenes.Make<MapController>("MapController");
        mc.mapScrolling = map;
        // The map's own transform also parents the zones and the player marker, so the
        // championships share its position.
        mc.championshipsHolder = map.transform;
        mc.guiCamera = guiCam;
        mc.proModeSwitch = proSwitch;
        // Loaded again in BuildWorldMap for the zone names; both loads use the same path.
        mc.championshipDefinitions = Resources.Load<ChampionshipDefinitions>("ChampionshipDefinitions");
        // These paths match builders registered in RegisterPrefabs.
        mc.championshipButtonPrefab = Resources.Load<ChampionshipButton>("Map/ChampionshipButton");
        mc.championshipPathPrefab = Resources.Load<GameObject>("Map/ChampionshipPath");
        mc.eventEmblemPrefab = Resources.Load<EventEmblem>("Map/EventEmblem");
        // Two Gun components, named Shotgun and MachineGun, each taken from an object built
        // through Engine.BuildAsset.
        mc.freeTryWeapons = new[] { FreeTryGun("Shotgun"), FreeTryGun("MachineGun") };
        // Child of the world map, so it moves with it; z -1 offsets it in depth from the zones at
        // z 0.
        mc.playerMapIndicator = Scenes.Make<PlayerMapIndicator>("PlayerMarker", map.transform, new Vector3(0f, 0f, -1f));
        Art("MarkerArt", mc.playerMapIndicator.transform);
        // Built after BuildWorldMap has returned, because it reads the country holders of the
        // zones that method made.
        mc.mapZoneHighlightHandlerScript = BuildHighlighter(map);

        // The back button lives in the GUI but is handed to the map; a click on it calls
        // mc.MenuButton.
        map.button = Click<AnimatedButton>(Scenes.Make("BackButton", gui, new Vector3(-8f, 4.2f, 0f)), mc, "MenuButton", new Vector3(1.2f, 1.2f, 0.2f));
        // Exit and zoom-out art are both children of the back button and reach MapScrolling as
        // separate transforms.
        map.exitButtonArt = Art("ExitArt", map.button.transform).transform;
        map.zoomOutButtonArt = Art("ZoomOutArt", map.button.transform).transform;

        // With no target, Click adds only the 3×1.2 collider and a NorreTo.Button without an
        // InspectorCall. The button itself is handed to ScrapResultsMap just below.
        NorreTo.Button scrapButton = Click<NorreTo.Button>(Scenes.Make("ScrapCounter", gui, new Vector3(7f, 4.2f, 0f)), null, null, new Vector3(3f, 1.2f, 0.2f));
        mc.scrapResults = scrapButton.gameObject.AddComponent<ScrapResultsMap>();
        mc.scrapResults.button = scrapButton;
        // The count text sits at the centre of the counter, and scrapTarget is the counter's own
        // transform.
        mc.scrapCounter = Text("ScrapCount", mc.scrapResults.transform, Vector3.zero);
        mc.scrapTarget = mc.scrapResults.transform;

        mc.levelManager = BuildLevelManager(gui);
        mc.championshipPresentation = BuildPresentation(gui);
        // z -3 puts the box nearer the GUI camera than the level-up layer at -2, and farther than
        // the gift layer at -4.
        MessageBox box = Scenes.Make<MessageBox>("MessageBox", gui, new Vector3(0f, -3f, -3f));
        box.box = Scenes.Make("MessageBoxPanel", box.transform);
        // The whole 12 by 2 panel is the clickable area, with no target call.
        box.button = Click<NorreTo.Button>(box.box, null, null, new Vector3(12f, 2f, 0.2f));
        box.messageText = Text("Message", box.box.transform, Vector3.zero);

        // Only the side buttons' objects reach the controller.
        mc.dailyChallengeButton = BuildDailyChallenge(gui).button.gameObject;
        mc.sponsorshipButton = BuildSponsorship(gui).button.gameObject;
        // The gift view goes to the scrap counter's ScrapResultsMap, not to the controller.
        mc.scrapResults.giftView = BuildGiftView(gui);
        mc.equipView = BuildEquipmentView(gui);

        ObjectCacher cacher = Scenes.Make<ObjectCacher>("ObjectCacher");
        // Caches 20 scrap and 10 medal homing objects, built by the Map/ScrapHomingMap and
        // Map/MedalHomingMap builders from RegisterPrefabs.
        cacher.cacheBlueprints = new[]
        {
            new CacheBlueprint { componentToCache = Resources.Load<ScrapHoming>("Map/ScrapHomingMap"), size = 20, alternativeID = "ScrapHomingMap" },
            new CacheBlueprint { componentToCache = Resources.Load<MedalHoming>("Map/MedalHomingMap"), size = 10, alternativeID = "MedalHomingMap" }
        };
        // Must stay last. Only objects already under Gui move to layer 5; anything added under Gui
        // after this would stay hidden from the GUI camera and visible to the map camera.
        gui.gameObject.SetLayerOfChildren(UiLayer, true);
    }

    /// <summary>
    /// Creates the scrollable world map with one MapZone per zonePositions entry and returns it so
    /// Build can wire the controller to it.
    /// </summary>
    static MapScrolling BuildWorldMap(Camera cam)
    {
        MapScrolling map = Scenes.Make<MapScrolling>("WorldMap");
        // A 200 by 200 touch area, much wider than the 72 by 50 span of the borders, offset to z
        // -5 from the zones at z 0.
        BoxCollider touchArea = map.gameObject.AddComponent<BoxCollider>();
        touchArea.center = new Vector3(0f, 0f, -5f);
        touchArea.size = new Vector3(200f, 200f, 1f);
        map.keepColliderPosition = false;
        map.cam = cam;
        // Zoom runs from 6 to 12; 12 equals the value the map camera was made with in Build.
        map.maxZoom = 12f;
        map.minZoom = 6f;
        map.zoomSpeed = 4f;
        map.useBorders = true;
        // The borders span x from -36 to 36 and y from -26 to 24. That encloses every zone centre,
        // which range over x -24 to 24 and y -16 to 14.
        map.minBorder = new Vector2(-36f, -26f);
        map.maxBorder = new Vector2(36f, 24f);
        map.zoneSearchSpeed = 3f;
        map.worldmapPlane = Scenes.Make("WorldMapPlane", map.transform).transform;
        // Turns the plane -90 degrees about x.
        map.worldmapPlane.localRotation = Quaternion.Euler(-90f, 0f, 0f);

        // Needs at least seven zone definitions, because Zones[i] is read for every zonePositions
        // entry.
        var data = Resources.Load<ChampionshipDefinitions>("ChampionshipDefinitions");
        for (int i = 0; i < zonePositions.Length; i++)
        {
            // Zones are named Zone0 to Zone6 and placed at their fixed positions under the map.
            MapZone zone = Scenes.Make<MapZone>("Zone" + i, map.transform, zonePositions[i]);
            zone.zoneDataIndex = i;
            zone.unlockCondition = zoneUnlocks[i];
            zone.unlockProCondition = zoneProUnlocks[i];
            // The tint moves with the index: zone 0 gets (0.2, 0.8, 0.5), and zone 6 gets (0.8,
            // 0.2, 0.5).
            zone.zoneCountriesColor = new Color(0.2f + 0.1f * i, 0.8f - 0.1f * i, 0.5f);
            // Each zone is clickable over 6 by 4 units, with no target call.
            zone.button = Click<NorreTo.Button>(zone.gameObject, null, null, new Vector3(6f, 4f, 1f));
            // Icons and notifications go into this group at z -0.5, while the country holder sits
            // at z +0.5, one unit apart.
            zone.AppearDisappearGroup = Scenes.Make("ZoneGroup", zone.transform, new Vector3(0f, 0f, -0.5f));
            Transform group = zone.AppearDisappearGroup.transform;
            zone.defaultZoneIcon = Art("ZoneIcon", group).gameObject;
            zone.lockNotification = Notification<ButtonNotification>("ZoneLock", group);
            // The level text is a child of the lock notification's icon and is named by zone
            // index, for example Zone3Level.
            zone.levelConditionText = Text("Zone" + i + "Level", zone.lockNotification.iconTransform, Vector3.zero);
            zone.medalNotification = MedalNote("ZoneMedal", group);
            zone.medalText = Text("Zone" + i + "Medals", group, new Vector3(0f, -1f, 0f));
            zone.proIndicator = Art("ProIndicator", group, new Vector3(1f, 1f, 0f)).gameObject;
            // The holder takes the zone definition's name with spaces removed. It is the parent
            // that BuildHighlighter collects for each zone.
            Transform countries = Scenes.Make(data.Zones[i].name.Replace(" ", ""), zone.transform, new Vector3(0f, 0f, 0.5f)).transform;
            Renderer country = Art("Country", countries);
            Art("Extrude", country.transform);
            // One country renderer per zone; BuildHighlighter reads index 0.
            zone.zoneCountries = new[] { country };
        }
        return map;
    }

    /// <summary>
    /// Gives the highlighter every zone's country holder, plus materials and colours for the water,
    /// the countries and their extrusion in standard and pro looks.
    /// </summary>
    static MapZoneHighlightHandler BuildHighlighter(MapScrolling map)
    {
        MapZoneHighlightHandler h = Scenes.Make<MapZoneHighlightHandler>("ZoneHighlighter");
        // One entry per MapZone under the map: the parent of its first country renderer, which is
        // the holder named after the zone.
        h.mapContinents = Array.ConvertAll(map.GetComponentsInChildren<MapZone>(), z => z.zoneCountries[0].transform.parent);
        // Mat makes a new material on each call, so these two white materials are separate objects
        // despite the equal colour.
        h.defaultCountriesMaterial = Mat(Color.white);
        h.highlightCountriesMaterial = Mat(Color.white);
        h.extrudeMaterial = Mat(Color.black);
        h.extrudeColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        h.extrudeCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        // The cast holds because Art creates a MeshRenderer. The water sits at z 1, beyond the
        // country holders at 0.5.
        h.waterRenderer = (MeshRenderer)Art("Water", map.transform, new Vector3(0f, 0f, 1f));
        h.normalWaterColor = new Color(0.3f, 0.6f, 0.9f);
        h.proWaterColor = new Color(0.2f, 0.1f, 0.3f);
        h.proExtrudeColor = new Color(0.9f, 0.7f, 0.1f);
        h.countriesDefaultColor = new Color(0.9f, 0.9f, 0.8f);
        h.countriesProColor = new Color(0.4f, 0.3f, 0.5f);
        h.waterParticleSystem = Scenes.Make<ParticleSystem>("WaterParticles", h.transform);
        return h;
    }

    /// <summary>
    /// Builds the medal counter, level number and medal bar on the top row, and a hidden level-up
    /// window with its blocker and fade. It also sets the medal costs and the reward list.
    /// </summary>
    static LevelManager BuildLevelManager(Transform gui)
    {
        LevelManager lm = Scenes.Make<LevelManager>("LevelManager", gui, new Vector3(-3f, 4.2f, 0f));
        lm.medalsIcon = Art("MedalIcon", lm.transform, new Vector3(-1.5f, 0f, 0f));
        lm.medalsCounter = Text("MedalCount", lm.transform, Vector3.zero);
        lm.levelsCounter = Text("Level", lm.transform, new Vector3(-2.3f, 0f, 0f));
        // The bar sits 0.6 below the counters, with a fill renderer, an end marker, an empty
        // gradient and a yellow flash.
        lm.medalsBar = Scenes.Make<FlashingLoadingBar>("MedalBar", lm.transform, new Vector3(0f, -0.6f, 0f));
        lm.medalsBar.loadningBarRenderer = Art("BarFill", lm.medalsBar.transform);
        lm.medalsBar.endLineTransform = Scenes.Make("BarEnd", lm.medalsBar.transform).transform;
        lm.medalsBar.loadningGradient = new Gradient();
        lm.medalsBar.flashColor = Color.yellow;

        // The window is wrapped in its own layer at z -2, nearer the GUI camera than the rest of
        // the GUI.
        lm.window = Scenes.Make("LevelUpWindow", Scenes.Make("LevelUpLayer", gui, new Vector3(0f, 0f, -2f)).transform);
        Transform w = lm.window.transform;
        lm.levelUpCounter = Text("LevelUpLevel", w, new Vector3(0f, 2f, 0f));
        lm.rewardText = Text("RewardText", w, new Vector3(0f, -1f, 0f));
        // The OK button calls lm.OnCloseWindow.
        lm.okbutton = Click<AnimatedButton>(Scenes.Make("LevelUpOk", w, new Vector3(0f, -2.5f, -0.5f)), lm, "OnCloseWindow", new Vector3(2f, 1f, 0.2f));
        lm.scrapIcon = Art("RewardScrapIcon", w).gameObject;
        lm.rewardStartGlow = Art("RewardGlow", w).transform;
        lm.rewardHolder = Scenes.Make("RewardHolder", w).transform;
        // Hidden at start; Back and Fade also return their objects inactive.
        lm.window.SetActive(false);
        // At z -1 the blocker lies between the GUI at 0 and the window layer at -2.
        lm.backCollider = Back("LevelUpBack", gui, -1f);
        lm.backColorFade = Fade("LevelUpFade", gui);
        // Placed 1.5 units above the player preview that BuildEquipmentView puts at (6.5, -3). It
        // starts disabled.
        lm.equipIndication = Pulse(Art("EquipIndication", gui, new Vector3(6.5f, -1.5f, 0f)).gameObject);
        lm.equipIndication.enabled = false;

        // Five costs, rising by two from 2 to 10.
        lm.medalCostPerLevel = new[] { 2, 4, 6, 8, 10 };
        // Eighteen rewards. Together they hold every zone unlock and every pro-tour unlock used by
        // BuildWorldMap, apart from zone 0's none. The scrap entries carry their amounts as
        // message text, 100 and 200, and the equipment entry has id 5 and no message.
        lm.rewards = new[]
        {
            Reward(LevelManager.Reward.Type.unlockUsa, "NORTH AMERICA UNLOCKED"),
            Reward(LevelManager.Reward.Type.unlockDailyChallenge, "DAILY CHALLENGE UNLOCKED"),
            Reward(LevelManager.Reward.Type.scrap, "100"),
            Reward(LevelManager.Reward.Type.mediterraneanPro, "MEDITERRANEAN PRO TOUR UNLOCKED"),
            new LevelManager.Reward { type = LevelManager.Reward.Type.equipment, equipmentId = 5 },
            Reward(LevelManager.Reward.Type.unlockEurope, "NORTH EUROPE UNLOCKED"),
            Reward(LevelManager.Reward.Type.unlockAsia, "ASIA UNLOCKED"),
            Reward(LevelManager.Reward.Type.gunKit, "GUN KIT"),
            Reward(LevelManager.Reward.Type.northAmericaPro, "NORTH AMERICA PRO TOUR UNLOCKED"),
            Reward(LevelManager.Reward.Type.unlockSouthAmerica, "SOUTH AMERICA UNLOCKED"),
            Reward(LevelManager.Reward.Type.northEuropePro, "NORTH EUROPE PRO TOUR UNLOCKED"),
            Reward(LevelManager.Reward.Type.unlockSoutheast, "SOUTHEAST ASIA UNLOCKED"),
            Reward(LevelManager.Reward.Type.asiaPro, "ASIA PRO TOUR UNLOCKED"),
            Reward(LevelManager.Reward.Type.unlockAfrica, "AFRICA UNLOCKED"),
            Reward(LevelManager.Reward.Type.southAmericaPro, "SOUTH AMERICA PRO TOUR UNLOCKED"),
            Reward(LevelManager.Reward.Type.southeastPro, "SOUTHEAST ASIA PRO TOUR UNLOCKED"),
            Reward(LevelManager.Reward.Type.AfricaPro, "AFRICA PRO TOUR UNLOCKED"),
            Reward(LevelManager.Reward.Type.scrap, "200")
        };
        return lm;
    }

    /// <summary>
    /// A reward holding only a type and a message.
    /// </summary>
    static LevelManager.Reward Reward(LevelManager.Reward.Type type, string message)
    {
        return new LevelManager.Reward { type = type, rewardMessage = message };
    }

    /// <summary>
    /// Builds the championship popup: box, close button, name, animated flag, pro marker and three
    /// event icons of three medals each. The first-time hint and overlay start off.
    /// </summary>
    static ChampionshipPresentation BuildPresentation(Transform gui)
    {
        ChampionshipPresentation p = Scenes.Make<ChampionshipPresentation>("ChampionshipPresentation", gui);
        p.offsetFromButton = new Vector3(0f, 1.5f, 0f);
        p.iPhonePopupBoxScale = Vector2.one;
        p.iPhoneButtonOffset = new Vector2(3.5f, 1.5f);
        p.popupBoxTransform = Art("PopupBox", p.transform, new Vector3(0f, 0f, 0.5f)).transform;
        p.exitButtonTransform = Click<AnimatedButton>(Scenes.Make("CloseChampionship", p.transform), p, "CloseButton", new Vector3(1f, 1f, 0.2f)).transform;
        p.screenName = Text("ChampionshipName", p.transform, new Vector3(0f, 1.5f, 0f));
        p.flagAnimation = Scenes.Make<Animation>("PresentationFlag", p.transform, new Vector3(-3f, 1.5f, 0f));
        // Two clips on the flag, 0.5 s and 1 s long; AddClip gives each a constant scale curve.
        AddClip(p.flagAnimation, "FlagEnter", 0.5f);
        AddClip(p.flagAnimation, "FlagLoop", 1f);
        p.flagRenderer = Art("FlagArt", p.flagAnimation.transform);
        p.proIndicator = Art("ProIndicator", p.transform, new Vector3(3f, 1.5f, 0f)).gameObject;
        p.eventIcons = new EventIcon[3];
        // Icons sit at x -2.5, 0 and 2.5. Each is clickable over 2 by 2 and calls its own
        // OnPressed.
        for (int i = 0; i < 3; i++)
        {
            EventIcon icon = Scenes.Make<EventIcon>("EventIcon" + i, p.transform, new Vector3(-2.5f + 2.5f * i, -1f, 0f));
            Click<AnimatedButton>(icon.gameObject, icon, "OnPressed", new Vector3(2f, 2f, 0.2f));
            icon.medals = new Renderer[3];
            for (int m = 0; m < 3; m++)
                icon.medals[m] = Art("Medal" + (m + 1), icon.transform, new Vector3(-0.6f + 0.6f * m, -1f, 0f));
            // Bronze, silver and gold, the same values MedalNote uses.
            icon.medalColors = new[] { new Color(0.8f, 0.5f, 0.2f), new Color(0.75f, 0.75f, 0.75f), new Color(1f, 0.85f, 0f) };
            icon.disableColor = Color.gray;
            icon.clearIcon = Art("ClearIcon", icon.transform);
            // The shaker sits on a child named IconArt.
            icon.clearIndicationShake = Scenes.Make<DalteRia.Shaker>("IconArt", icon.transform);
            p.eventIcons[i] = icon;
        }
        // The hint animator goes under the first icon only and starts disabled.
        p.firstTimeScaleAnimator = Scenes.Make<ScaleAnimator>("FirstTimeHint", p.eventIcons[0].transform);
        p.firstTimeScaleAnimator.enabled = false;
        p.firstTimeOverlay = Art("FirstTimeOverlay", p.transform, new Vector3(0f, 0f, 0.2f)).gameObject;
        p.firstTimeOverlay.SetActive(false);
        return p;
    }

    /// <summary>
    /// Adds only a side button; it calls daily.OnButtonPressed, and its timer text is named
    /// DailyTime.
    /// </summary>
    static DailyChallenge BuildDailyChallenge(Transform gui)
    {
        DailyChallenge daily = Scenes.Make<DailyChallenge>("DailyChallenge", gui);
        // At x -7.8, two units above the sponsorship button at y -1.5.
        daily.button = SideButton("DailyButton", gui, new Vector3(-7.8f, 0.5f, 0f), daily, "OnButtonPressed", "DailyTime");
        return daily;
    }

    static DailySponsorship BuildSponsorship(Transform gui)
    {
        // At z -2, so the window built under it inherits that depth.
        DailySponsorship s = Scenes.Make<DailySponsorship>("DailySponsorship", gui, new Vector3(0f, 0f, -2f));
        s.button = SideButton("SponsorButton", gui, new Vector3(-7.8f, -1.5f, 0f), s, "OnOpenButtonPressed", "SponsorTime");
        // Reuses the timer group and text that SideButton made, instead of building its own.
        s.timerGroup = s.button.timergroup;
        s.timeLeftText = s.button.timeText;
        // The colour animator goes on an art child of the button and starts with an empty
        // gradient.
        s.buttonColorAnimator = Art("SponsorButtonArt", s.button.transform).gameObject.AddComponent<ColorAnimator>();
        s.buttonColorAnimator.colors = new Gradient();
        s.window = Scenes.Make("SponsorWindow", s.transform);
        Transform w = s.window.transform;
        s.currentLevel = Text("SponsorLevel", w, new Vector3(0f, 2f, 0f));
        s.scrapAmount = Text("SponsorScrap", w, new Vector3(0f, 0f, 0f));
        s.sponsorLogoObject = Scenes.Make("SponsorLogo", w, new Vector3(0f, 1f, 0f));
        s.sponsorLogoRenderer = Art("SponsorLogoArt", s.sponsorLogoObject.transform);
        // Collect and double buttons sit side by side at x -1.5 and 1.5, calling OnCollectButton
        // and OnMovieButton.
        s.collectButton = Click<AnimatedButton>(Scenes.Make("CollectButton", w, new Vector3(-1.5f, -2f, -0.5f)), s, "OnCollectButton", new Vector3(2f, 1f, 0.2f));
        s.doubleButton = Click<AnimatedButton>(Scenes.Make("DoubleButton", w, new Vector3(1.5f, -2f, -0.5f)), s, "OnMovieButton", new Vector3(2f, 1f, 0.2f));
        // Greyer adds a child named DoubleButtonArt, whose renderer is the one it greys.
        s.doubleGreyer = Greyer(s.doubleButton.gameObject);
        // The close button is not stored; its click calls s.OnCloseButton.
        Click<AnimatedButton>(Scenes.Make("SponsorClose", w, new Vector3(3.5f, 2.5f, -0.5f)), s, "OnCloseButton", new Vector3(1f, 1f, 0.2f));
        // The blocker and fade hang under the GUI root, not under the window.
        s.backCollider = Back("SponsorBack", gui, -1f);
        s.backColorFade = Fade("SponsorFade", gui);
        return s;
    }

    /// <summary>
    /// Builds the gift box screen: box with six clips, texts, particles, corner anchors, buttons
    /// and sounds. The whole view is inactive on return.
    /// </summary>
    public static GiftView BuildGiftView(Transform gui)
    {
        // The gift layer at z -4 is nearer the GUI camera than the message box at -3 and the
        // level-up layer at -2.
        GiftView g = Scenes.Make<GiftView>("GiftView", Scenes.Make("GiftLayer", gui, new Vector3(0f, 0f, -4f)).transform);
        g.sceneHolder = Scenes.Make("GiftScene", g.transform);
        Transform h = g.sceneHolder.transform;
        g.equipmentManager = Resources.Load<EquipmentDataManager>("EquipmentDataManager");
        g.giftButton = Click<AnimatedButton>(Scenes.Make("GiftBox", h, new Vector3(0f, -1f, -0.5f)), g, "BuyButton", new Vector3(3f, 3f, 0.2f));
        g.giftBoxAnimation = g.giftButton.gameObject.AddComponent<Animation>();
        // Six clips, each 0.5 s long.
        foreach (string clip in new[] { "Enter", "PressDown", "CancelPressed", "Poke1", "Poke2", "Open" })
            AddClip(g.giftBoxAnimation, clip, 0.5f);
        g.lidRenderer = Art("GiftLid", g.giftButton.transform);
        g.lidDarkColor = Color.gray;
        g.priceText = Text("GiftPrice", h, new Vector3(0f, -3f, 0f));
        g.scrapCounter = Text("GiftScrap", h, new Vector3(6f, 4.2f, 0f));
        g.nameTagHolder = Scenes.Make("NameTag", h).transform;
        // The name tag holder is made at the scene origin and starts hidden; nameTagHolderPosition
        // records (0, 3, 0) separately.
        g.nameTagHolderPosition = new Vector3(0f, 3f, 0f);
        g.nameTag = Text("GiftName", g.nameTagHolder, Vector3.zero);
        g.nameTagHolder.gameObject.SetActive(false);
        g.giftShadow = Art("GiftShadow", h).transform;
        g.openSparksPS = Scenes.Make<ParticleSystem>("Sparks", h);
        g.openSmokePS = Scenes.Make<ParticleSystem>("Smoke", h);
        g.confettiPS = Scenes.Make<ParticleSystem>("Confetti", h);
        g.upperLeftPosition = Scenes.Make<ViewportRelativePosition>("UpperLeft", h);
        // Viewport anchors 5% in from the top-left and top-right corners.
        g.upperLeftPosition.viewPortPosition = new Vector3(0.05f, 0.95f, 0f);
        g.upperRightPosition = Scenes.Make<ViewportRelativePosition>("UpperRight", h);
        g.upperRightPosition.viewPortPosition = new Vector3(0.95f, 0.95f, 0f);
        // The close button is a child of the top-left anchor, 0.8 below it, and calls
        // g.CloseButton.
        g.exitButton = Click<AnimatedButton>(Scenes.Make("GiftClose", g.upperLeftPosition.transform, new Vector3(0f, -0.8f, -0.5f)), g, "CloseButton", new Vector3(1f, 1f, 0.2f));
        g.equipmentAnimator = Scenes.Make("GiftItemAnimator", h).transform;
        g.equipmentHolder = Scenes.Make("GiftItemHolder", g.equipmentAnimator).transform;
        g.duplicateSign = Art("DuplicateSign", h, new Vector3(0f, 2f, 0f)).gameObject;
        // Duplicate-again, pay-again and OK share one spot at (0, -3). OK calls CloseButton, like
        // the corner button.
        g.duplicateAgainButton = Click<AnimatedButton>(Scenes.Make("DuplicateAgain", h, new Vector3(0f, -3f, -0.5f)), g, "OnDuplicateAgainButton", new Vector3(2f, 1f, 0.2f));
        g.payAgainButton = Click<AnimatedButton>(Scenes.Make("PayAgain", h, new Vector3(0f, -3f, -0.5f)), g, "OnPayAgainButton", new Vector3(2f, 1f, 0.2f));
        g.okButton = Click<AnimatedButton>(Scenes.Make("GiftOk", h, new Vector3(0f, -3f, -0.5f)), g, "CloseButton", new Vector3(2f, 1f, 0.2f));
        // Three sounds fetched by name from Persistent.
        g.startOpenSound = Persistent.Sound("giftStartOpen");
        g.openSound = Persistent.Sound("giftOpen");
        g.duplicateSound = Persistent.Sound("giftDuplicate");
        // Unlike the other blockers, this one hangs under the gift view itself, at z 0.5, behind
        // the gift scene.
        g.backCollider = Back("GiftBack", g.transform, 0.5f);
        g.gameObject.SetActive(false);
        return g;
    }

    /// <summary>
    /// Builds the equipment screen: a clickable player preview that stays up, and a menu that is
    /// hidden on return. The menu holds the item slider, item texts, buy and equip controls, a
    /// weapon level-up module and an in-app purchase module.
    /// </summary>
    static EquipmentView BuildEquipmentView(Transform gui)
    {
        EquipmentView v = Scenes.Make<EquipmentView>("EquipmentView", gui);
        v.equipmentManager = Resources.Load<EquipmentDataManager>("EquipmentDataManager");
        v.selectItemPrefab = Resources.Load<EquipmentItem>("Map/EquipmentItem");
        v.playerPreview = Scenes.Make("PlayerPreview", gui, new Vector3(6.5f, -3f, 0f));
        // Clicking the preview's 2 by 3 area calls v.PlayerPreviewPressed.
        Click<NorreTo.Button>(v.playerPreview, v, "PlayerPreviewPressed", new Vector3(2f, 3f, 0.2f));
        v.athleteAppearance = Scenes.Make<AthleteAppearance>("PreviewAthlete", v.playerPreview.transform);
        AthleteOutfitAppearance outfit = v.athleteAppearance.gameObject.AddComponent<AthleteOutfitAppearance>();
        // Both appearance components are set to the UI layer; the preview also lies under Gui, so
        // it is moved to layer 5 at the end of Build.
        outfit.setToUiLayer = true;
        outfit.athleteOutfitData = Resources.Load<AthleteOutfitsScriptableObject>("AthleteShirtsData");
        outfit.shirtObject = Art("Shirt", v.athleteAppearance.transform).gameObject;
        outfit.pantsObject = Art("Pants", v.athleteAppearance.transform).gameObject;
        outfit.bodyInstanceGroup = Scenes.Make("Body", v.athleteAppearance.transform).transform;
        // An empty list, so the outfit starts with no attachments.
        outfit.attachments = new List<GameObject>();
        v.athleteAppearance.athleteOutfitAppearance = outfit;
        LoadAthleteHeadAppearance head = v.athleteAppearance.gameObject.AddComponent<LoadAthleteHeadAppearance>();
        head.setToUiLayer = true;
        head.skinRenderer = Art("Skin", v.athleteAppearance.transform);
        head.headInstanceGroup = Scenes.Make("HeadGroup", v.athleteAppearance.transform, new Vector3(0f, 1f, 0f)).transform;
        v.athleteAppearance.loadAthleteHeadAppearance = head;
        v.newIndication = Art("NewIndication", v.playerPreview.transform, new Vector3(0.8f, 1.2f, 0f)).gameObject;

        v.menuHolder = Scenes.Make("EquipMenu", v.transform, new Vector3(0f, 0f, -2f));
        Transform m = v.menuHolder.transform;
        v.sliderMenu = Scenes.Make<SliderMenu>("ItemSlider", m, new Vector3(0f, 1f, -0.5f));
        BoxCollider sliderArea = v.sliderMenu.gameObject.AddComponent<BoxCollider>();
        // The slider gets an 18 by 3 touch area, spacing 3 and max 0.
        sliderArea.size = new Vector3(18f, 3f, 1f);
        v.sliderMenu.x = true;
        v.sliderMenu.spacing = 3f;
        v.sliderMenu.max = 0f;
        v.closeButton = Click<AnimatedButton>(Scenes.Make("EquipClose", m, new Vector3(-8f, 4.2f, -0.5f)), v, "Close", new Vector3(1.2f, 1.2f, 0.2f));
        v.nameDisplay = Text("ItemName", m, new Vector3(0f, -1.2f, 0f));
        v.descriptionDisplay = Text("ItemDescription", m, new Vector3(0f, -2f, 0f));
        // Buy button, unlock info, equip button and sold-out panel all share (0, -3.5) in the
        // menu.
        v.buyButton = Click<NorreTo.Button>(Scenes.Make("BuyButton", m, new Vector3(0f, -3.5f, -0.5f)), v, "OnBuyButton", new Vector3(2.5f, 1f, 0.2f));
        v.buyButtonGreyer = Greyer(v.buyButton.gameObject);
        v.buyButtonCaption = Text("BuyCaption", v.buyButton.transform, Vector3.zero);
        v.levelUnlockInfoBox = Scenes.Make("UnlockInfo", m, new Vector3(0f, -3.5f, 0f));
        v.levelUnlockInfoCaption = Text("UnlockCaption", v.levelUnlockInfoBox.transform, Vector3.zero);
        // The equip button calls v.OnToggleChanged; its equip and unequip labels are separate art
        // children.
        v.equipButton = Click<AnimatedButton>(Scenes.Make("EquipButton", m, new Vector3(0f, -3.5f, -0.5f)), v, "OnToggleChanged", new Vector3(2.5f, 1f, 0.2f));
        v.equipText = Art("EquipLabel", v.equipButton.transform).gameObject;
        v.unequipText = Art("UnequipLabel", v.equipButton.transform).gameObject;
        v.soldOutPanel = Art("SoldOut", m, new Vector3(0f, -3.5f, 0f)).gameObject;
        // This fade hangs under the view, not under the GUI root like the other fades.
        v.bgColorFade = Fade("EquipFade", v.transform);

        // At x 5 on the button row; it shares the view's EquipmentDataManager.
        WeaponLevelUpModule wl = Scenes.Make<WeaponLevelUpModule>("WeaponLevelUp", m, new Vector3(5f, -3.5f, 0f));
        wl.allContentHolder = wl.gameObject;
        wl.equipManager = v.equipmentManager;
        GameObject levelGroup = Scenes.Make("GunLevelGroup", wl.transform);
        // The level group is the only object listed for showing on items that level up.
        wl.showWhenLevelUpItem = new[] { levelGroup };
        wl.levelDisplay = Text("GunLevel", levelGroup.transform, Vector3.zero);
        // The level-up button calls wl.OnLevelUpButtonPressed; only its GameObject is stored.
        wl.levelUpButton = Click<AnimatedButton>(Scenes.Make("GunLevelUp", levelGroup.transform, new Vector3(1.5f, 0f, -0.5f)), wl, "OnLevelUpButtonPressed", new Vector3(1.2f, 1f, 0.2f)).gameObject;
        wl.maxLevelIndication = Art("GunMaxLevel", levelGroup.transform).gameObject;
        wl.gunKitCounter = Text("GunKits", levelGroup.transform, new Vector3(0f, -0.8f, 0f));
        v.weaponLevelUpModule = wl;

        v.buyModule = Scenes.Make<IAPBuyModule>("BuyModule", v.transform);
        v.buyModule.purchaser = v.buyModule.gameObject.AddComponent<IAP.Purchaser>();
        v.buyModule.equipmentDataManager = v.equipmentManager;
        // The loader sits at z -6 under the buy module and starts inactive.
        v.buyModule.iapLoader = Scenes.Make<iapLoader>("IapLoader", v.buyModule.transform, new Vector3(0f, 0f, -6f)).gameObject;
        v.buyModule.iapLoader.SetActive(false);
        v.menuHolder.SetActive(false);
        return v;
    }

    // A side tab: the button with its pulse, and the timer (level or countdown) that stays on screen when it is locked.
    static SideButton SideButton(string name, Transform gui, Vector3 pos, MonoBehaviour target, string method, string timeName)
    {
        // The button's collider is 1.6 by 1.6, and a click calls target.method.
        SideButton b = Click<SideButton>(Scenes.Make(name, gui, pos), target, method, new Vector3(1.6f, 1.6f, 0.2f));
        b.pulseAnimator = Pulse(b.gameObject);
        // Named from timeName with Time replaced by Timer: DailyTime gives DailyTimer, and
        // SponsorTime gives SponsorTimer. It sits 5.53 units to the right.
        b.timergroup = Scenes.Make(timeName.Replace("Time", "Timer"), b.transform, new Vector3(5.53f, 0f, 0f));
        // The timer group has its own collider and calls the same method, so a click on either
        // part acts the same.
        Click<NorreTo.Button>(b.timergroup, target, method, new Vector3(1.6f, 1.6f, 0.2f));
        b.timeText = Text(timeName, b.timergroup.transform, Vector3.zero);
        return b;
    }

    /// <summary>
    /// Registers a builder for each path the scene loads: map prefabs, homing objects, the
    /// equipment item and one model per equipment entry.
    /// </summary>
    public static void RegisterPrefabs()
    {
        Resources.RegisterPrefab("Map/ChampionshipButton", ChampionshipButtonPrefab);
        Resources.RegisterPrefab("Map/ChampionshipPath", () =>
        {
            ChampionshipPath path = Scenes.Make<ChampionshipPath>("ChampionshipPath");
            path.lineRenderer = path.gameObject.AddComponent<LineRenderer>();
            path.openPathMaterial = Mat(Color.white);
            path.closedMaterial = Mat(Color.gray);
            return path.gameObject;
        });
        Resources.RegisterPrefab("Map/EventEmblem", () =>
        {
            EventEmblem emblem = Scenes.Make<EventEmblem>("EventEmblem");
            emblem.eventIconBgRenderer = Art("EmblemBg", emblem.transform);
            emblem.eventIconBackRenderer = Art("EmblemBack", emblem.transform);
            // One EventIcon per EventName value, with its icon named after the value. bgColor
            // moves with the value's integer: 0 gives (0.3, 0.5, 0.9), and 2 gives (0.5, 0.5,
            // 0.7).
            emblem.eventIcons = Array.ConvertAll((GameController.EventName[])Enum.GetValues(typeof(GameController.EventName)), e =>
                new EventEmblem.EventIcon { eventName = e, icon = Art(e + "Icon", emblem.transform).gameObject, bgColor = new Color(0.3f + 0.1f * (int)e, 0.5f, 0.9f - 0.1f * (int)e) });
            return emblem.gameObject;
        });
        // Art with a null parent makes a root object; the homing component is added to it, and its
        // object is returned.
        Resources.RegisterPrefab("Map/ScrapHomingMap", () => Art("ScrapHomingMap", null).gameObject.AddComponent<ScrapHoming>().gameObject);
        Resources.RegisterPrefab("Map/MedalHomingMap", () => Art("MedalHomingMap", null).gameObject.AddComponent<MedalHoming>().gameObject);
        Resources.RegisterPrefab("Map/EquipmentItem", EquipmentItemPrefab);
        // Reads EquipmentDataManager.json under Resources.Root. If the file is missing or
        // unreadable, File.ReadAllText throws before any equipment builder is registered.
        var equipment = JsonUtility.FromJson<EquipmentList>(System.IO.File.ReadAllText(System.IO.Path.Combine(Resources.Root, "EquipmentDataManager.json")));
        foreach (EquipmentData data in equipment.equipmentDatas)
            RegisterEquipment(data.resource, data.category == EquipmentData.Category.Head);
        // Head-Default is registered as a head in every case, on top of the JSON entries.
        RegisterEquipment("Head-Default", true);
    }

    [Serializable]
    class EquipmentList
    {
        /// <summary>
        /// JsonUtility fills this field only from a JSON key with the same name, equipmentDatas.
        /// </summary>
        public EquipmentData[] equipmentDatas;
    }

    // An equipment model as the item views, the gift box and the athlete's head load it from Equipment/.
    static void RegisterEquipment(string resource, bool head)
    {
        // The closure captures resource and head, so each builder makes the model for its own
        // entry on every call.
        Resources.RegisterPrefab("Equipment/" + resource, () =>
        {
            Renderer model = Art(resource, null);
            // Heads also get a skin colour and a HeadScale child.
            if (head)
            {
                HeadEquipmentProperties props = model.gameObject.AddComponent<HeadEquipmentProperties>();
                props.skinColor = new Color(0.9f, 0.7f, 0.6f);
                props.headScaleTransform = Art("HeadScale", model.transform).transform;
            }
            // The model and its children go to layer 5, so only the GUI camera draws them.
            model.gameObject.SetLayerOfChildren(UiLayer, true);
            return model.gameObject;
        });
    }

    /// <summary>
    /// Builds one championship flag button. All its visible parts, button and notifications sit in
    /// the scale group.
    /// </summary>
    static GameObject ChampionshipButtonPrefab()
    {
        ChampionshipButton b = Scenes.Make<ChampionshipButton>("ChampionshipButton");
        b.cameraScaleGroup = Scenes.Make("ScaleGroup", b.transform).transform;
        // The flag sits 1 unit up, with a 1 s Wave clip.
        b.flagAnimation = Scenes.Make<Animation>("Flag", b.cameraScaleGroup, new Vector3(0f, 1f, 0f));
        AddClip(b.flagAnimation, "Wave", 1f);
        b.flagRenderer = Art("FlagCloth", b.flagAnimation.transform);
        // A 2 by 0.5 by 2 collider with no target call.
        b.button = Click<NorreTo.Button>(Scenes.Make("FlagButton", b.cameraScaleGroup), null, null, new Vector3(2f, 0.5f, 2f));
        b.lockNotification = Notification<ButtonNotification>("Lock", b.cameraScaleGroup);
        b.medalNotification = MedalNote("Medal", b.cameraScaleGroup);
        // Only the flag pole is listed as a lock renderer.
        b.lockRenderers = new[] { Art("FlagPole", b.cameraScaleGroup) };
        b.lockMaterial = Mat(Color.gray);
        b.selectionCircleRenderer = Art("SelectionCircle", b.cameraScaleGroup);
        b.selectFlagMaterial = Mat(Color.yellow);
        b.closedPathMaterial = Mat(Color.white);
        return b.gameObject;
    }

    static GameObject EquipmentItemPrefab()
    {
        // Adds the 2.5 by 2.5 by 0.5 collider and the EquipmentItem, with no target.
        EquipmentItem item = Click<EquipmentItem>(Scenes.Make("EquipmentItem"), null, null, new Vector3(2.5f, 2.5f, 0.5f));
        // A zero size skips a second collider. This call only adds the NorreTo.Button and the
        // trigger that calls item.OnPushedButton.
        Click<NorreTo.Button>(item.gameObject, item, "OnPushedButton", Vector3.zero);
        item.iconHolder = Scenes.Make("ItemIcon", item.transform);
        item.contentGroup = Scenes.Make("ItemContent", item.iconHolder.transform).transform;
        item.lockedVisualsScript = item.contentGroup.gameObject.AddComponent<SetLockVisuals>();
        item.lockedVisualsScript.lockedMaterial = Mat(Color.black);
        item.checkbox = Scenes.Make<ToggleEquipmentCheckbox>("Checkbox", item.transform, new Vector3(1f, -1f, 0f));
        item.checkbox.checkboxTransform = Art("Check", item.checkbox.transform).transform;
        item.checkbox.categoryBoxGroup = Scenes.Make("CategoryBoxes", item.checkbox.transform);
        // Three category boxes, in order: head, outfit, standard.
        item.checkbox.categoryBoxes = Array.ConvertAll(new[] { "HeadBox", "OutfitBox", "StandardBox" }, n => Art(n, item.checkbox.categoryBoxGroup.transform).gameObject);
        item.lockedNotification = Notification<ButtonNotification>("ItemLock", item.transform);
        item.consumableCounter = Text("ItemCount", item.transform, new Vector3(0f, -1f, 0f));
        // The item and all its children go to layer 5, so only the GUI camera draws them.
        item.gameObject.SetLayerOfChildren(UiLayer, true);
        return item.gameObject;
    }

    // A touchable object: a box collider and the component T; with a target, a click calls target.method.
    static T Click<T>(GameObject go, MonoBehaviour target, string method, Vector3 size) where T : Component
    {
        // A zero size adds no collider; EquipmentItemPrefab uses this to avoid a second collider
        // on the same object.
        if (size != Vector3.zero)
            go.AddComponent<BoxCollider>().size = size;
        // Reuses a T already on the object, so asking for NorreTo.Button returns the same button
        // that receives the trigger below.
        T c = go.GetComponent<T>() ?? go.AddComponent<T>();
        // Without a target, no InspectorCall is added; the object gets only its collider and T.
        if (target != null)
        {
            // The trigger goes to the object's NorreTo.Button, found or added here, whatever T was
            // asked for.
            InspectorCall call = go.AddComponent<InspectorCall>();
            call.target = target;
            call.method = method;
            (go.GetComponent<NorreTo.Button>() ?? go.AddComponent<NorreTo.Button>()).trigger = call;
        }
        return c;
    }

    static Gun FreeTryGun(string name)
    {
        // Builds a Gun object through Engine.BuildAsset and returns its Gun component.
        return Engine.BuildAsset(() => Scenes.Make<Gun>(name).gameObject).GetComponent<Gun>();
    }

    static T Notification<T>(string name, Transform parent) where T : ButtonNotification
    {
        T n = Scenes.Make<T>(name, parent);
        // Icon and background are art children named after the notification, for example
        // ZoneLockIcon and ZoneLockBg.
        n.iconTransform = Art(name + "Icon", n.transform).transform;
        n.bgTransform = Art(name + "Bg", n.transform).transform;
        return n;
    }

    static MedalNotification MedalNote(string name, Transform parent)
    {
        MedalNotification n = Notification<MedalNotification>(name, parent);
        // The medal renderer is the icon's own MeshRenderer from Art.
        n.medalRenderer = n.iconTransform.GetComponent<Renderer>();
        n.iconTransform.gameObject.AddComponent<MeshFilter>();
        // The same bronze, silver and gold values the event icons use.
        n.goldColor = new Color(1f, 0.85f, 0f);
        n.silverColor = new Color(0.75f, 0.75f, 0.75f);
        n.bronzeColor = new Color(0.8f, 0.5f, 0.2f);
        return n;
    }

    // A screen-wide collider that keeps touches from what lies behind a window.
    static GameObject Back(string name, Transform parent, float z)
    {
        GameObject back = Scenes.Make(name, parent, new Vector3(0f, 0f, z));
        // 40 by 20 units wide and 0.1 deep, placed at the given z under its parent.
        back.AddComponent<BoxCollider>().size = new Vector3(40f, 20f, 0.1f);
        // Starts inactive.
        back.SetActive(false);
        return back;
    }

    static ShaderColorFadeInOut Fade(string name, Transform parent)
    {
        // At z -0.9 under its parent. It fades between 60% black and transparent over 0.3 s and
        // starts inactive.
        ShaderColorFadeInOut fade = Art(name, parent, new Vector3(0f, 0f, -0.9f)).gameObject.AddComponent<ShaderColorFadeInOut>();
        fade.inColor = new Color(0f, 0f, 0f, 0.6f);
        fade.outColor = new Color(0f, 0f, 0f, 0f);
        fade.duration = 0.3f;
        fade.gameObject.SetActive(false);
        return fade;
    }

    static PulseAnimator Pulse(GameObject go)
    {
        PulseAnimator pulse = go.AddComponent<PulseAnimator>();
        // The curve rises from 0 to 0.1 over one unit of time, easing at both ends.
        pulse.pulseCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 0.1f);
        return pulse;
    }

    static ButtonGreyer Greyer(GameObject go)
    {
        ButtonGreyer greyer = go.AddComponent<ButtonGreyer>();
        // One grey-out renderer: a new art child named after the object plus Art, for example
        // BuyButtonArt.
        greyer.outSettings = new[] { new ButtonGreyer.GreyOutRenderer { renderer = Art(go.name + "Art", go.transform) } };
        return greyer;
    }

    static Renderer Art(string name, Transform parent, Vector3 pos = default(Vector3))
    {
        // pos defaults to the zero vector. Each call gets a new white material.
        MeshRenderer r = Scenes.Make<MeshRenderer>(name, parent, pos);
        r.sharedMaterial = Mat(Color.white);
        return r;
    }

    static TextMeshPro Text(string name, Transform parent, Vector3 pos)
    {
        return Scenes.Make<TextMeshPro>(name, parent, pos);
    }

    static Material Mat(Color color)
    {
        // A new Standard-shader material on every call, so no two objects share one.
        return new Material(Shader.Find("Standard")) { color = color };
    }

    static void AddClip(Animation animation, string name, float length)
    {
        var clip = new AnimationClip { name = name };
        // A single curve holds localScale.x at 1 from 0 to length, so the clip lasts length
        // seconds without changing the scale. The empty path targets the Animation's own object.
        clip.SetCurve("", typeof(Transform), "localScale.x", AnimationCurve.Linear(0f, 1f, length, 1f));
        // Stored under the name given to the helper, which later lookups of the clip by name
        // depend on.
        animation.AddClip(clip, name);
    }
}
