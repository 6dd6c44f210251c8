using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[CollectionDefinition("Game", DisableParallelization = true)]
public class GameCollection : ICollectionFixture<GameFixture> { }

/// <summary>Settings once for every test: prefs in a fresh folder, the game pointed at this machine.</summary>
public class GameFixture
{
    static bool hooked;

    public GameFixture()
    {
        var data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
        GameHost.Configure();
        if (!hooked)
        {
            hooked = true;
            SceneManager.sceneLoaded += GameHost.BuildScene;
        }
    }

    /// <summary>A fresh engine and a new program start: prefs are read again from disk.</summary>
    public static void Restart()
    {
        Engine.Reset();
        PlayerPrefs.Reload();
        Static.username = Static.email = Static.walletAddress = Static.PrivateKey = null;
        Static.playerData = null;
    }

    public static string ActiveScene => SceneManager.GetActiveScene().name;

    /// <summary>Steps frames until the condition holds; fails after the timeout.</summary>
    public static void RunUntil(Func<bool> condition, double seconds = 10, string what = "condition")
    {
        Assert.True(Engine.Run(condition, seconds), "Timed out waiting for " + what);
    }

    /// <summary>Starts the game from the Splash scene and waits for the main menu.</summary>
    public static void StartGame()
    {
        Restart();
        SceneManager.LoadScene("Splash");
        RunUntil(() => ActiveScene == "MainMenu", 10, "MainMenu");
    }
}
