using System.Linq;
using IAP;
using UnityEngine;
using Xunit;

public class MenuTests
{
    // Title screen: menu buttons in (leaderboards hidden: nobody signed in), title logo, intro music, the first
    // sponsorship notification, championship ids; the title athletes keep themselves up by firing; Play fades to the map.
    [Fact]
    public void TitleScreenStartsAndPlayGoesToTheMap()
    {
        using (var run = new PlayerRun("menu"))
        {
            run.Do("wait 4");
            string screen = run.Screen;
            Assert.Contains("PlayLabel: PLAY", screen);
            Assert.Contains("SettingsButton: SETTINGS", screen);
            Assert.Contains("RateButton: RATE", screen);
            Assert.True(MainMenu.instance.animatedTitleLogo.sportsText.activeInHierarchy);
            Assert.DoesNotContain("LeaderboardsButton", screen);
            Assert.False(MainMenu.instance.debugUI.activeSelf);
            Assert.True(MusicManager.instance.sources[2].isPlaying);
            Assert.Equal(MusicClips.instance.intro, MusicManager.instance.sources[2].clip);
            Assert.True(GamePlayer.SavedValues().ContainsKey("g"));
            Assert.Equal("0.0", MainMenu.instance.championships.GetAllChampionships()[0].id);

            // Spawned at 3, 5.8, 9.8 and 10.6 s; without shots the first would have fallen far below the screen by now.
            run.Do("wait 7");
            TitleScreenAthlete[] flying = Engine.AllComponents().OfType<TitleScreenAthlete>().Where(a => a.gameObject.activeInHierarchy).ToArray();
            Assert.Equal(4, flying.Length);
            Assert.All(flying, a => Assert.NotNull(a.gun));
            Assert.InRange(flying[0].centerJoint.position.y, -8f, 10f);
            Assert.Empty(Engine.Exceptions);

            run.Do("tap PlayButton");
            Assert.Contains("scene: menu", run.Screen);
            run.Do("wait 0.5");
            Assert.Contains("scene: map", run.Screen);
        }
    }

    // Settings: each toggle writes its key, blur level steps HIGH -> OFF -> LOW, notifications off clears them, restore
    // finds nothing; Escape closes credits, then settings, then quits. Music off holds on the next start.
    [Fact]
    public void SettingsWriteTheirKeysAndEscapeClosesThenQuits()
    {
        using (var run = new PlayerRun("menu"))
        {
            run.Do("wait 1; tap SettingsButton; wait 1");
            Assert.Contains("MusicOn: ON", run.Screen);
            Assert.Contains("BlurLevel: HIGH", run.Screen);
            Assert.Contains("VersionText: " + Application.version, run.Screen);
            run.Do("tap MusicToggle; tap BlurToggle; tap BlurLevelButton; tap BlurLevelButton; tap NotificationsToggle; tap RestoreButton");
            var saved = GamePlayer.SavedValues();
            Assert.Equal(0, saved["j"]);
            Assert.Equal(false, saved["v"]);
            Assert.Equal(1, saved["x"]);
            Assert.Equal(false, saved["s"]);
            Assert.DoesNotContain(saved.Keys, k => k.StartsWith("e"));
            Assert.Contains("BlurLevel: LOW", run.Screen);
            Assert.DoesNotContain("MusicOn", run.Screen);
            Assert.DoesNotContain("IAPLoader", run.Screen);
            Assert.False(MusicManager.instance.sources[2].isPlaying);
            Assert.Empty(Notifications.scheduled);

            run.Do("tap CreditsButton");
            Assert.Contains("Credits: CREDITS", run.Screen);
            Assert.DoesNotContain("MusicToggle", run.Screen);
            run.Do("key Escape");
            Assert.Contains("MusicToggle", run.Screen);
            run.Do("key Escape");
            Assert.Contains("PlayLabel: PLAY", run.Screen);
            Assert.DoesNotContain("MusicToggle", run.Screen);
            Assert.False(run.Player.Done);
            run.Do("key Escape");
            Assert.True(run.Player.Done);

            run.Player.Start("menu");
            run.Do("wait 1");
            Assert.False(MusicManager.instance.sources[2].isPlaying);
            run.Do("tap SettingsButton; wait 1");
            Assert.DoesNotContain("MusicOn", run.Screen);
            run.Do("tap MusicToggle");
            Assert.Equal(1, GamePlayer.SavedValues()["j"]);
            Assert.True(MusicManager.instance.sources[2].isPlaying);
            Assert.Empty(Engine.Exceptions);
        }
    }

    // The erase dialog: Escape closes it and keeps the save; Yes clears medals, scrap, equipment statuses and weapon
    // levels, in memory and in the written save.
    [Fact]
    public void EraseDialogClearsTheSave()
    {
        using (var run = new PlayerRun("menu"))
        {
            Saving.data.AddValue("a", 7);
            Saving.data.AddValue("b", 250);
            Saving.data.AddValue("_0.0.0", 3);
            Saving.data.AddValue("e4", 2);
            Saving.data.AddValue("t1", 3);
            Saving.Save();
            run.Player.Start("menu");
            run.Do("wait 1; tap SettingsButton; wait 1; tap EraseButton; wait 1; key Escape");
            Assert.DoesNotContain("EraseQuestion", run.Screen);
            Assert.Contains("MusicToggle", run.Screen);
            Assert.Equal(250, GamePlayer.SavedValues()["b"]);

            MainMenu menu = MainMenu.instance;
            menu.championships.GetAllChampionships()[1].events[0].medalValue = 3;
            WeaponManager.instance.currentlySelectedWeapon = 2;
            run.Do("tap EraseButton; wait 1; tap EraseYesButton; wait 1");
            Assert.DoesNotContain("EraseQuestion", run.Screen);
            Assert.Equal(0, menu.championships.GetAllChampionships()[1].events[0].medalValue);
            Assert.All(menu.equipmentManager.loadedEquipments, e => Assert.Equal(EquipmentData.LOCKED, e.activeStatus));
            Assert.Equal(1, WeaponManager.instance.weapons[0].level);
            Assert.Equal(0, WeaponManager.instance.currentlySelectedWeapon);

            Saving.Load();
            var saved = GamePlayer.SavedValues();
            foreach (string key in new[] { "a", "b", "_0.0.0", "e4" })
                Assert.False(saved.ContainsKey(key), key);
            Assert.Equal(1, saved["t1"]);
            Assert.True(saved.ContainsKey("g"));
            Assert.Empty(Engine.Exceptions);
        }
    }

    // A purchase reported to the open settings (as a restore does) unlocks its item once: a gun as 2 with a gun kit
    // ("l"), anything else as 1; an unknown product is an error.
    [Fact]
    public void ReportedPurchasesUnlockTheirItemsOnce()
    {
        using (var run = new PlayerRun("menu"))
        {
            run.Do("wait 1");
            MainMenu.instance.equipmentManager.Load();
            Purchaser.ReportPurchaseForTest("outfit_red");
            Purchaser.ReportPurchaseForTest("machinegun");
            Purchaser.ReportPurchaseForTest("machinegun");
            run.Do("wait 0.1");
            var saved = GamePlayer.SavedValues();
            Assert.Equal(1, saved["e4"]);
            Assert.Equal(2, saved["e3"]);
            Assert.Equal(1, saved["l"]);
            Assert.Empty(Engine.Exceptions);

            Purchaser.ReportPurchaseForTest("nosuchproduct");
            run.Do("wait 0.1");
            Assert.IsType<UnityException>(Assert.Single(Engine.Exceptions));
        }
    }
}
