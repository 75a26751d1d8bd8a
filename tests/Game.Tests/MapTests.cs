using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MapTests
{
    // The map on a prepared save (values written before it loads).
    static PlayerRun Map(params (string key, object value)[] save)
    {
        var run = new PlayerRun("intro");
        foreach (var (key, value) in save)
            Saving.data.AddValue(key, value);
        Saving.Save();
        run.Player.Start("map");
        return run;
    }

    // A tap on an object whose name has spaces (the championship buttons are named "id name" by MapZone).
    static void Tap(string name)
    {
        InputDriver.FingerDown(0, GamePlayer.ScreenPointOf(name));
        Engine.Run(0.05f);
        InputDriver.FingerUp(0);
        Engine.Run(0.1f);
    }

    static object Saved(string key)
    {
        return GamePlayer.SavedValues()[key];
    }

    static MapScrolling WorldMap
    {
        get { return Object.FindObjectOfType<MapScrolling>(); }
    }

    // First visit: zoomed in on the marker's zone, scrap from "b", side buttons hidden, free tries saved, the
    // "all cleared" flag once the last zone is cleared; a drag pans, a pinch zooms, a locked zone tells its level,
    // a tap zooms into a zone, Escape zooms out and then leaves for the menu.
    [Fact]
    public void WorldMapOpensOnTheMarkerPansPinchesZoomsAndLeaves()
    {
        using (var run = Map(("b", 40), ("_6.0.0", 1), ("_6.0.1", 1), ("_6.0.2", 1), ("_6.1.0", 1), ("_6.1.1", 1), ("_6.1.2", 1)))
        {
            run.Do("wait 6");
            Assert.Contains("ScrapCount: 40/100", run.Screen);
            Assert.Contains("Zone6Medals: 16%", run.Screen);
            Assert.Equal("Zone0", MapController.instance.playerMapIndicator.currentTarget.name);
            Assert.Equal(7f, Camera.main.orthographicSize, 1);
            Assert.False(MapController.instance.dailyChallengeButton.activeSelf);
            Assert.False(MapController.instance.sponsorshipButton.activeSelf);
            Assert.Equal(new object[] { 1, 1, 1 }, new[] { Saved("n2"), Saved("n3"), Saved("o") });

            run.Do("drag WorldMap 400 0; wait 1");
            Assert.True(WorldMap.transform.position.x > 5f);
            run.Do("pinch 0.5; wait 1");
            Assert.Equal(12f, Camera.main.orthographicSize, 0);
            run.Do("tap Zone1; wait 0.5");
            Assert.Contains("Message: 解锁需要 关卡 2", run.Screen);
            Assert.Null(WorldMap.selectedZone);

            run.Do("wait 3; tap Zone0; wait 2");
            Assert.Equal("Zone0", WorldMap.selectedZone.name);
            Assert.Equal(3f, Camera.main.orthographicSize, 1);
            run.Do("key Escape; wait 1");
            Assert.Null(WorldMap.selectedZone);
            run.Do("key Escape; wait 1");
            Assert.Contains("scene: menu", run.Screen);
            Assert.Empty(Engine.Exceptions);
        }
    }

    // A championship presents its events with their medals; an event icon fades into that event's scene; coming
    // back with a medal for it unlocks the next championship and its path.
    [Fact]
    public void ChampionshipEventIconLeadsToTheEventAndBackUnlocksTheNext()
    {
        using (var run = Map(("a", 1), ("_0.0.0", 1), ("_0.1.1", 2)))
        {
            run.Do("wait 3; tap Zone0; wait 2");
            Tap("0.1 Rome");
            run.Do("wait 1");
            Assert.Contains("ChampionshipName: Rome", run.Screen);
            EventIcon[] icons = MapController.instance.championshipPresentation.eventIcons;
            Assert.Equal(new[] { false, true, false }, icons.Select(i => i.medals[0].material.color != Color.gray));
            Assert.Equal(GameController.EventName.HighJump, icons[2].GetComponentInChildren<EventEmblem>().eventIcons.First(e => e.icon.activeSelf).eventName);

            run.Do("tap EventIcon0; wait 2");
            Assert.Contains("scene: Hurdles", run.Screen);
            Assert.Equal("Rome", GameController.instance.championship.screenName);
            Assert.Equal("Barcelona", GameController.instance.nextChampionshipToBeUnlocked.screenName);

            Saving.data.AddValue("_0.1.0", 1);
            Saving.data.AddValue("_0.1.2", 1);
            GameController.instance.GoToMap();
            run.Do("wait 5");
            Assert.True(Object.FindObjectsOfType<ChampionshipButton>().First(b => b.name == "0.2 Barcelona").isUnlocked);
            Assert.All(Object.FindObjectsOfType<ChampionshipPath>(), p => Assert.Equal(Color.white, p.lineRenderer.sharedMaterial.color));
            Assert.Empty(Engine.Exceptions);
        }
    }

    // Medals won since the last visit fly to the counter, are saved into "a", raise the level and open the level-up
    // window with its reward, which OK grants (the next zone unlocks and the map zooms to it).
    [Fact]
    public void NewMedalsRaiseTheLevelAndGrantTheReward()
    {
        using (var run = Map(("a", 1), ("f", 2)))
        {
            run.Do("wait 3");
            Assert.Equal(new object[] { 3, 0 }, new[] { Saved("a"), Saved("f") });
            Assert.Contains("Level: 2", run.Screen);
            Assert.Contains("MedalCount: <mspace=0.36>3 / 6</mspace>", run.Screen);
            Assert.Contains("RewardText: NORTH AMERICA UNLOCKED", run.Screen);
            Assert.Contains("Zone1Level: Lv. 2", run.Screen);

            run.Do("wait 1; tap LevelUpOk; wait 2");
            Assert.DoesNotContain("RewardText", run.Screen);
            Assert.DoesNotContain("Zone1Level", run.Screen);
            Assert.Equal("Zone1", MapController.instance.playerMapIndicator.currentTarget.name);
            Assert.Empty(Engine.Exceptions);
        }
    }

    // The pro switch shows only once the pro tour is a reward reached; a zone with pro unlocked opens in pro mode
    // (pro medals shown), and the switch turns it back to the standard medals.
    [Fact]
    public void ProModeSwitchesZonesAndPresentationToProMedals()
    {
        using (var run = Map(("a", 2)))
        {
            run.Do("wait 3; tap Zone0; wait 2");
            Assert.Throws<System.ArgumentException>(() => GamePlayer.ScreenPointOf("ProModeSwitch"));
        }
        using (var run = Map(("a", 30), ("_0.0.0", 3), ("_0.0.0p", 1)))
        {
            run.Do("wait 3; pinch 0.5; wait 1; drag PlayerMarker -100 0; wait 1; tap Zone0; wait 2");
            Tap("0.0 Athens");
            run.Do("wait 1");
            Renderer[] medals = MapController.instance.championshipPresentation.eventIcons[0].medals;
            Assert.True(GameController.instance.proMode);
            Assert.Equal(new[] { true, false, false }, medals.Select(m => m.material.color != Color.gray));

            run.Do("tap ProModeSwitch; wait 1");
            Assert.False(GameController.instance.proMode);
            Assert.Equal(new[] { true, true, true }, medals.Select(m => m.material.color != Color.gray));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
