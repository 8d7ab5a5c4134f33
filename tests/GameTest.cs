/*
 * A base for the scene tests. Each test instance gets its own temp folder as the persistent data
 * path, a log list fed by Engine.Log and a fixed random seed, then starts the scene through Host.
 * Dispose resets the engine and deletes the folder. This state is static, so the assembly
 * attribute makes the tests run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scene with its own save folder, through the example's commands.
public abstract class GameTest : IDisposable
{
    protected readonly List<string> log = new List<string>();
    protected readonly string folder = Directory.CreateTempSubdirectory("bladebouncer").FullName;

    protected string SavePath => Path.Combine(folder, "bbsg.gd");
    protected string Screen => Host.Show();
    protected S_PlayerController Blade => S_GameHandler.instance.player;

    protected void Launch(bool arena = false, Season season = Season.None)
    {
        Application.persistentDataPath = folder;
        Engine.Log = log.Add;
        Engine.Seed(7);
        Host.Start(arena, season);
    }

    // A returning player's launch (policy accepted, tutorial done): straight to the main menu
    protected void LaunchToMenu(bool arena = false, Season season = Season.None)
    {
        Application.persistentDataPath = folder;
        // Writing the save before Launch means the start reads a player who already accepted the
        // policy and crashed once.
        DataManager.player = new PlayerData { AcceptedPolicy = true, CrashedForFirstTime = true };
        DataManager.Save();
        Launch(arena, season);
        Play("wait 2.5");
    }

    protected void Play(params string[] commands)
    {
        foreach (string command in commands)
            Host.Command(command);
    }

    protected bool Logged(string text)
    {
        return log.Any(line => line.Contains(text));
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(folder, true);
    }
}
