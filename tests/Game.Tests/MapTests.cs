using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class MapTests
{
    // The map on a prepared save.
    static PlayerRun Map(params (string key, object value)[] save)
    {
        var run = new PlayerRun("intro");
        foreach (var (key, value) in save)
            Saving.data.AddValue(key, value);
        Saving.Save();
        run.Player.Start("map");
        return run;
    }

    // A tap on a championship button (named "id name" by MapZone), then a second.
    static void Tap(string name)
    {
        TapAt(GamePlayer.ScreenPointOf(name));
    }

    // A tap on an equipment item (each is "EquipmentItem(Clone)"; its model is named by resource), then a second.
    static void TapItem(string resource)
    {
        TapAt(MapController.instance.guiCamera.WorldToScreenPoint(EquipmentView.instance.sliderMenu.GetComponentsInChildren<Transform>().First(t => t.name == resource + "(Clone)").position));
    }

    static void TapAt(Vector2 point)
    {
        InputDriver.FingerDown(0, point);
        Engine.Run(0.05f);
        InputDriver.FingerUp(0);
        Engine.Run(1f);
    }

    static object Saved(string key)
    {
        return GamePlayer.SavedValues()[key];
    }

    // First visit: zoomed on the marker's zone, scrap from "b", side buttons hidden, free tries and "all cleared"
    // saved; drag pans, pinch zooms, a locked zone tells its level, a zone zooms in (no pro switch before its reward),
    // Escape zooms out, then goes to the menu.
    [Fact]
    public void WorldMapOpensOnTheMarkerPansPinchesZoomsAndLeaves()
    {
        using (var run = Map(("b", 40), ("_6.0.0", 1), ("_6.0.1", 1), ("_6.0.2", 1), ("_6.1.0", 1), ("_6.1.1", 1), ("_6.1.2", 1)))
        {
            run.Do("wait 6");
            MapController mc = MapController.instance;
            MapScrolling map = mc.mapScrolling;
            Assert.Contains("ScrapCount: 40/100", run.Screen);
            Assert.Contains("Zone6Medals: 16%", run.Screen);
            Assert.Equal("Zone0", mc.playerMapIndicator.currentTarget.name);
            Assert.Equal(7f, Camera.main.orthographicSize, 1);
            Assert.False(mc.dailyChallengeButton.activeSelf || mc.sponsorshipButton.activeSelf);
            Assert.Equal(new object[] { 1, 1, 1 }, new[] { Saved("n2"), Saved("n3"), Saved("o") });

            run.Do("drag WorldMap 400 0; wait 1");
            Assert.True(map.transform.position.x > 5f);
            run.Do("pinch 0.5; wait 1");
            Assert.Equal(12f, Camera.main.orthographicSize, 0);
            run.Do("tap Zone1; wait 0.5");
            Assert.Contains("Message: 解锁需要 关卡 2", run.Screen);
            Assert.Null(map.selectedZone);

            run.Do("wait 3; tap Zone0; wait 2");
            Assert.Equal(3f, Camera.main.orthographicSize, 1);
            Assert.Throws<ArgumentException>(() => GamePlayer.ScreenPointOf("ProModeSwitch"));
            run.Do("key Escape; wait 1");
            Assert.Null(map.selectedZone);
            run.Do("key Escape; wait 1");
            Assert.Contains("scene: menu", run.Screen);
            Assert.Empty(Engine.Exceptions);
        }
    }

    // With its borders turned off, a drag takes the map past the camera-relative borders and it stays there.
    [Fact]
    public void WorldMapDragGoesPastTheBordersWhenTheyAreOff()
    {
        using (var run = Map())
        {
            MapScrolling map = MapController.instance.mapScrolling;
            map.useBorders = false;
            run.Do("wait 6; pinch 0.5; wait 1; drag WorldMap 0 -1350; wait 2");
            Assert.True(map.transform.localPosition.y < -26f + Camera.main.orthographicSize - 5f);
        }
    }

    // A hidden lock notification shown with animation is active while it grows, not only once at full size.
    [Fact]
    public void LockNotificationShownAnimatedGrowsInView()
    {
        using (var run = Map())
        {
            run.Do("wait 3");
            ButtonNotification lockSign = Object.FindObjectsOfType<MapZone>().First(z => z.name == "Zone1").lockNotification;
            lockSign.SetState(false);
            lockSign.SetState(true, true);
            run.Do("wait 0.2");
            Assert.True(lockSign.iconTransform.gameObject.activeSelf && lockSign.bgTransform.gameObject.activeSelf);
            Assert.InRange(lockSign.iconTransform.localScale.x, 0.1f, 0.99f);
        }
    }

    // A championship presents its events and medals; an event icon leads to that event's scene; back with medals,
    // the next championship unlocks with its path.
    [Fact]
    public void ChampionshipEventIconLeadsToTheEventAndBackUnlocksTheNext()
    {
        using (var run = Map(("a", 1), ("_0.0.0", 1), ("_0.1.1", 2)))
        {
            run.Do("wait 3; tap Zone0; wait 2");
            Tap("0.1 Rome");
            Assert.Contains("ChampionshipName: Rome", run.Screen);
            EventIcon[] icons = MapController.instance.championshipPresentation.eventIcons;
            Assert.Equal(new[] { false, true, false }, icons.Select(i => i.medals[0].material.color != Color.gray));
            Assert.Equal(GameController.EventName.HighJump, icons[2].GetComponentInChildren<EventEmblem>().eventIcons.First(e => e.icon.activeSelf).eventName);

            run.Do("tap EventIcon0; wait 2");
            Assert.Contains("scene: Hurdles", run.Screen);
            Assert.Equal("Barcelona", GameController.instance.nextChampionshipToBeUnlocked.screenName);

            Saving.data.AddValue("_0.1.0", 1);
            Saving.data.AddValue("_0.1.2", 1);
            GameController.instance.GoToMap();
            run.Do("wait 5");
            Assert.True(Object.FindObjectsOfType<ChampionshipButton>().First(b => b.name == "0.2 Barcelona").isUnlocked);
            Assert.All(Object.FindObjectsOfType<ChampionshipPath>(), p => Assert.Equal(Color.white, p.lineRenderer.sharedMaterial.color));
        }
    }

    // Back from a championship, the map selects its zone even when the map's controller starts before the world map
    // (Unity gives no order among Start calls; the world map waits one frame here): the other zones step aside.
    [Fact]
    public void ReturnFromAChampionshipSelectsItsZoneWhicheverStartsFirst()
    {
        using (var run = Map(("a", 1)))
        {
            run.Do("wait 3; tap Zone0; wait 2");
            Tap("0.0 Athens");
            run.Do("tap EventIcon0; wait 2");
            GameController.instance.GoToMap();
            MapScrolling map = null;
            while (map == null)
            {
                Engine.Frame();
                map = Object.FindObjectOfType<MapScrolling>();
            }
            map.enabled = false;
            Engine.Frame();
            map.enabled = true;
            run.Do("wait 3");
            Assert.Equal("Zone0", map.selectedZone.name);
            Vector3 zone1 = Object.FindObjectsOfType<MapZone>().First(z => z.name == "Zone1").AppearDisappearGroup.transform.localScale;
            Assert.Equal(Vector2.zero, new Vector2(zone1.x, zone1.y));
            Assert.Empty(Engine.Exceptions);
        }
    }

    // A zone without data gets no championships; a zone with one championship opens and closes. When a zone is left and
    // another chosen in the same frame, the first one's countries still go down.
    [Fact]
    public void ZonesWithoutDataOrWithOneChampionshipOpenAndLowerWhenLeft()
    {
        using (var run = Map(("a", 2)))
        {
            MapZone[] zones = Object.FindObjectsOfType<MapZone>().OrderBy(z => z.name).ToArray();
            zones[6].zoneDataIndex = -1;
            MapZoneData mediterranean = MapController.instance.championshipDefinitions.Zones[0];
            mediterranean.champLocations = mediterranean.champLocations.Take(1).ToArray();
            run.Do("wait 3; pinch 0.5; wait 1; drag PlayerMarker -100 0; wait 1; tap Zone0; wait 3");
            Assert.Equal("Zone0", MapController.instance.mapScrolling.selectedZone.name);
            Transform country0 = zones[0].zoneCountries[0].transform;
            Assert.Equal(0.2f, country0.localPosition.y, 3);

            run.Do("key Escape");
            zones[1].OnSelected(zones[1]);
            run.Do("wait 3");
            Assert.Equal(0f, country0.localPosition.y, 3);
            Assert.Equal(0.2f, zones[1].zoneCountries[0].transform.localPosition.y, 3);
            Assert.Empty(Engine.Exceptions);
        }
    }

    // Medals won since the last visit ("f") fly into "a", raise the level and show its reward, which OK grants.
    [Fact]
    public void NewMedalsRaiseTheLevelAndGrantTheReward()
    {
        using (var run = Map(("a", 1), ("f", 2)))
        {
            run.Do("wait 3");
            Assert.Equal(new object[] { 3, 0 }, new[] { Saved("a"), Saved("f") });
            Assert.Contains("MedalCount: 3 / 6", run.Screen);
            Assert.Contains("RewardText: NORTH AMERICA UNLOCKED", run.Screen);

            run.Do("wait 1; tap LevelUpOk; wait 2");
            Assert.DoesNotContain("RewardText", run.Screen);
            Assert.DoesNotContain("Zone1Level", run.Screen);
            Assert.Equal("Zone1", MapController.instance.playerMapIndicator.currentTarget.name);
        }
    }

    // With the pro tour reward a pro zone opens in pro mode (pro medals shown); the switch turns it back.
    [Fact]
    public void ProModeSwitchesZonesAndPresentationToProMedals()
    {
        using (var run = Map(("a", 30), ("_0.0.0", 3), ("_0.0.0p", 1)))
        {
            run.Do("wait 3; pinch 0.5; wait 1; drag PlayerMarker -100 0; wait 1; tap Zone0; wait 2");
            Tap("0.0 Athens");
            Renderer[] medals = MapController.instance.championshipPresentation.eventIcons[0].medals;
            Assert.True(GameController.instance.proMode);
            Assert.Equal(new[] { true, false, false }, medals.Select(m => m.material.color != Color.gray));

            run.Do("tap ProModeSwitch; wait 1");
            Assert.False(GameController.instance.proMode);
            Assert.Equal(new[] { true, true, true }, medals.Select(m => m.material.color != Color.gray));
        }
    }

    // Daily challenge: locked until its level; three date-seeded events; a run ends on the map when its next event is
    // cleared (the "-" attempts key); all cleared: the countdown and a notification.
    [Fact]
    public void DailyChallengeUnlocksRunsAndCountsDownOnceCleared()
    {
        DateTime t = DateTime.Now.AddDays(1);
        string id = (t.Year * 10000 + t.Month * 100 + t.Day).ToString();
        using (var run = Map(("a", 2)))
        {
            run.Do("wait 3; tap DailyTimer; wait 0.5");
            Assert.Contains("DailyTime: Lv. 3", run.Screen);
            Assert.Contains("Message: 每日挑战解锁 达到关卡 3", run.Screen);
            Saving.data.AddValue("a", 6);
            Saving.Save();
            run.Player.Start("map");
            run.Do("wait 3; tap DailyButton; wait 1; tap EventIcon0; wait 2");
            Assert.Equal(id, GameController.instance.championship.id);

            Saving.data.AddValue("-" + id + ".1", -1);
            GameController.instance.GotoNextScene();
            run.Do("wait 2");
            Assert.Contains("ChampionshipName: " + DateTime.Now.ToString("MMMM d"), run.Screen);

            Saving.data.AddValue("-" + id + ".0", -1);
            Saving.data.AddValue("-" + id + ".2", -1);
            Saving.Save();
            int notifications = Notifications.scheduled.Count;
            run.Player.Start("map");
            run.Do("wait 3; tap DailyTimer; wait 0.5");
            Assert.Contains("Message: TOMORROW'S CHALLENGE AVAILABLE IN:", run.Screen);
            Assert.Matches("DailyTime: [0-9]+:[0-9][0-9]", run.Screen);
            Assert.Equal(notifications + 1, Notifications.scheduled.Count);

            // The reward video (which the ad stand-in never shows) unlocks the next day's challenge.
            t = t.AddDays(1);
            var daysAhead = typeof(DailyChallenge).GetField("daysAhead", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                typeof(DailyChallenge).GetMethod("OnAdFinished", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(DailyChallenge.instance, new object[] { true });
                run.Do("wait 3; tap DailyButton; wait 1; tap EventIcon0; wait 2");
                Assert.Equal((t.Year * 10000 + t.Month * 100 + t.Day).ToString(), GameController.instance.championship.id);
            }
            finally
            {
                daysAhead?.SetValue(null, 0);
            }
        }
    }

    // Daily sponsorship: 48 + 3 scrap a level into "b", the next one saved ("g", "h") and its time told; no ad. With
    // notifications off ("s") none is scheduled.
    [Fact]
    public void DailySponsorshipPaysTheLevelsScrapAndLocksUntilTomorrow()
    {
        using (var run = Map(("a", 6), ("b", 10), ("s", false)))
        {
            int notifications = Notifications.scheduled.Count;
            run.Do("wait 3; tap SponsorButton; wait 2");
            Assert.Contains("SponsorLevel: Lv. 3", run.Screen);
            Assert.Contains("SponsorScrap: x 54", run.Screen);
            Assert.False(Object.FindObjectOfType<DailySponsorship>().doubleButton.GetComponent<Collider>().enabled);
            run.Do("tap CollectButton; wait 3; tap SponsorTimer; wait 0.5");
            Assert.Equal(64, Saved("b"));
            Assert.Contains("ScrapCount: 64/100", run.Screen);
            Assert.Contains((string)Saved("h"), "LIKE BEEROOK PURRMA");
            Assert.True(DateTime.FromBinary(long.Parse((string)Saved("g"))) > DateTime.Now.AddHours(23));
            Assert.Contains("Message: 下一次赞助:  / 24小时 0分", run.Screen);
            Assert.Equal(notifications, Notifications.scheduled.Count);

            // Back in the app after the wait, it opens again; collected, its timer shows again at full size.
            Saving.data.AddValue("g", "0");
            Engine.Broadcast("OnApplicationPause", false);
            run.Do("wait 2; tap SponsorButton; wait 2; tap CollectButton; wait 3");
            SideButton button = Object.FindObjectOfType<DailySponsorship>().button;
            Assert.True(button.timergroup.activeSelf);
            Assert.Equal(Vector3.one, button.timergroup.transform.localScale);
        }
    }

    // Touch controls: a drag area moves its target by each drag's moves alone; dragged with keepColliderPosition, the
    // world map's touch area stays where it was.
    [Fact]
    public void DragAreaAndMapTouchAreaFollowTheFinger()
    {
        using (var run = Map(("a", 1)))
        {
            run.Do("wait 7");
            Transform target = new GameObject("DragTarget").transform;
            DragArea area = new GameObject("DragPad").AddComponent<DragArea>();
            area.gameObject.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 1f);
            area.transform.position = new Vector3(0f, 0f, -8f);
            area.moveThis = target;
            run.Do("drag DragPad 200 0; drag DragPad 200 0");
            Assert.Equal(2 * 200 * 2 * Camera.main.orthographicSize / Screen.height, target.position.x, 2);

            MapScrolling map = MapController.instance.mapScrolling;
            BoxCollider touchArea = map.GetComponent<BoxCollider>();
            map.keepColliderPosition = true;
            Vector3 start = map.transform.position;
            Vector3 centre = start + touchArea.center;
            Object.Destroy(area.gameObject);
            run.Do("wait 0.1; drag PlayerMarker -100 0; wait 1");
            Assert.True(Vector3.Distance(start, map.transform.position) > 1f);
            Assert.True(Vector3.Distance(centre, map.transform.position + touchArea.center) < 0.01f);
        }
    }

    // Gift box (from the scrap counter): 100 scrap a gift; under three owned, a new item (the gun kit while none is
    // used), counted and marked new; with three owned, a repeat ("m"), no ad to redraw it.
    [Fact]
    public void GiftBoxSpendsScrapOnItemsByTheFileRules()
    {
        using (var run = Map(("a", 1), ("b", 250), ("e4", 1), ("e6", 1), ("l", 1)))
        {
            run.Do("wait 3; tap ScrapCounter; wait 1.5; tap GiftBox; wait 4");
            Assert.Contains("GiftName: Gun Kit", run.Screen);
            Assert.Equal(new object[] { 150, 1, 1, 41 }, new[] { Saved("b"), Saved("u41"), Saved("p"), Saved("q") });
            run.Do("tap PayAgain; wait 4; tap GiftOk; wait 1");
            Assert.Equal(new object[] { 50, 2 }, new[] { Saved("b"), Saved("u41") });
            Assert.False(MapController.instance.scrapResults.IsGiftViewOpen());

            Saving.data.AddValue("b", 100);
            Saving.data.AddValue("e3", 1);
            Saving.data.AddValue("l", 0);
            Saving.Save();
            run.Player.Start("map");
            run.Do("wait 3; tap ScrapCounter; wait 1.5; tap GiftBox; wait 4");
            GiftView gift = Object.FindObjectOfType<GiftView>();
            Assert.True(gift.duplicateSign.activeSelf);
            Assert.False(gift.duplicateAgainButton.gameObject.activeSelf);
            Assert.Equal(new object[] { 0, 1 }, new[] { Saved("b"), Saved("m") });
        }
    }

    // Equipment (from the preview): a gun kit raises a gun's level; a tap scrolls to an item (the player's own tap
    // too), the next equips it and dresses the preview; a level item is claimed first.
    [Fact]
    public void EquipmentViewLevelsGunsEquipsAndClaims()
    {
        using (var run = Map(("a", 30), ("e4", 1), ("u41", 1)))
        {
            run.Do("wait 3; tap PlayerPreview; wait 2");
            Assert.Contains("ItemName: HANDGUN", run.Screen);
            run.Do("tap GunLevelUp; answer yes; wait 0.5");
            Assert.Contains("GunLevel: 2", run.Screen);
            Assert.Equal(new object[] { 2, 0, 3 }, new[] { Saved("t1"), Saved("u41"), Saved("n1") });

            AthleteAppearance look = EquipmentView.instance.athleteAppearance;
            TapItem("MachineGun");
            Assert.Contains("ItemName: MACHINE GUN", run.Screen);
            run.Do("tap EquipmentItem; wait 1");
            Assert.Contains("ItemName: HANDGUN", run.Screen);
            TapItem("Red");
            TapItem("Red");
            Assert.Equal(2, Saved("e4"));
            Assert.Equal(new Color(0.9f, 0.1f, 0.1f), look.athleteOutfitAppearance.shirtObject.GetComponent<Renderer>().material.color);
            TapItem("Head-Cap");
            Assert.Contains("UnlockCaption: 解锁需要 关卡 6", run.Screen);
            TapItem("Head-Cap");
            TapItem("Head-Cap");
            Assert.Equal(2, Saved("e5"));
            Assert.Equal("Head-Cap(Clone)", look.loadAthleteHeadAppearance.headInstanceGroup.GetChild(0).name);
            run.Do("key Escape; wait 1");
            Assert.False(EquipmentView.instance.menuHolder.activeSelf);
        }
    }

    // Purchases: the billing stand-in fails every buy; a reported purchase grants as the code says ("k", "e", "l", "n", "u").
    [Fact]
    public void PurchasesGrantOnlyWhatTheStoreReports()
    {
        using (var run = Map(("a", 1)))
        {
            run.Do("wait 3; tap PlayerPreview; wait 2");
            TapItem("MachineGun");
            Assert.Contains("BuyCaption: 买", run.Screen);
            TapItem("MachineGun");
            Assert.Equal(0, Saved("e3"));
            Assert.False(EquipmentView.instance.buyModule.iapLoader.activeSelf);
            IAP.Purchaser.ReportPurchaseForTest("machinegun");
            IAP.Purchaser.ReportPurchaseForTest("guntweakkit");
            Assert.Equal(new object[] { 2, 2, 1, 5, 1 }, new[] { Saved("k"), Saved("e3"), Saved("l"), Saved("n3"), Saved("u41") });
            Assert.Empty(Engine.Exceptions);
        }
    }
}
