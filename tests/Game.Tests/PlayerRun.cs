// Runs the game through the player's own scene set-ups with a fresh save folder for each test.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PlayerRun : IDisposable
{
    public readonly GamePlayer Player = new GamePlayer(TextWriter.Null);
    /// <summary>
    /// Each run gets its own temp folder, named by a new GUID, which Dispose deletes with all its
    /// contents.
    /// </summary>
    readonly string saveDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    public PlayerRun(string scene)
    {
        Directory.CreateDirectory(saveDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", saveDir);
        // This load comes after the variable is set, so it reads the new empty folder rather than
        // an earlier run's saves.
        Saving.Load();
        Player.Start(scene);
    }

    public string Screen
    {
        get { return Player.ScreenText(); }
    }

    public void Do(string commands)
    {
        // Commands are split on ';' and trimmed, so "wait 1; tap GoButton" runs two commands in
        // order.
        foreach (string line in commands.Split(';'))
            Player.Execute(line.Trim());
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(saveDir, true);
    }
}
