using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;
using Xunit;

// A fresh engine and an empty save folder, for tests that build their own objects.
public class FreshSave : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    public FreshSave()
    {
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        Engine.Reset();
        Saving.Load();
    }

    public void Dispose()
    {
        Engine.Reset();
        EventController.introMode = EventController.IntroMode.None;
        Directory.Delete(dir, true);
    }
}

public class SaveTests
{
    // Medals saved for the course being played come back per event; the championship medal is the
    // floored average once every event has one, and pro medals count apart.
    [Fact]
    public void CourseMedalsMakeTheChampionshipMedal()
    {
        using (new FreshSave())
        {
            var definitions = Resources.Load<ChampionshipDefinitions>("ChampionshipDefinitions");
            definitions.SetIds();
            Championship rome = definitions.GetAllChampionships()[1];
            new GameObject("WeaponManager").AddComponent<WeaponManager>().weapons = new WeaponData[0];
            var game = new GameObject("GameController").AddComponent<GameController>();
            game.eventScenes = new GameController.EventScene[0];
            int[] medals = { 3, 3, 2 };
            for (int i = 0; i < medals.Length; i++)
            {
                game.StartDecathlon(rome, i);
                Course.SaveMedalForCurrentCourse(medals[i]);
                Saving.Load();
                rome.LoadMedals();
                Assert.Equal(medals[i], rome.events[i].medalValue);
                Assert.Equal(i < 2 ? 0 : 2, rome.medalValue);
            }
            game.proMode = true;
            Course.SaveMedalForCurrentCourse(1);
            Saving.Load();
            rome.LoadMedals();
            Assert.Equal(1, rome.events[2].medalValueReverse);
            Assert.Equal(2, rome.events[2].medalValue);
            Assert.Equal(2, rome.medalValue);
            Assert.Equal(0, rome.medalValuePro);
        }
    }

    // Values survive a save and a load from the save folder; Clear empties the store.
    [Fact]
    public void SavedValuesLastUntilCleared()
    {
        using (new FreshSave())
        {
            Saving.data.AddValue("b", 42);
            Saving.data.AddValue("g", "5249");
            Saving.data.AddValue("q", new List<int> { 1, 2 });
            Saving.Save();
            Saving.Load();
            Assert.Equal(42, Saving.GetValue<int>("b", 0));
            Assert.Equal("5249", Saving.GetValue<string>("g", "na"));
            Assert.Equal(new List<int> { 1, 2 }, Saving.GetValue<List<int>>("q", null));
            // A value of another type reads as the default.
            Assert.Equal(7, Saving.GetValue<int>("g", 7));
            Saving.Clear();
            Saving.Save();
            Saving.Load();
            Assert.Equal(0, Saving.GetValue<int>("b", 0));
            Assert.Null(Saving.GetValue<List<int>>("q", null));
        }
    }

    // A save holding a type outside the allowed set is refused on load.
    [Fact]
    public void LoadRefusesForeignTypes()
    {
        using (new FreshSave())
        {
            Saving.data.AddValue("x", new ArrayList { 1 });
            Saving.Save();
            Assert.Throws<SerializationException>(() => Saving.Load());
        }
    }
}
