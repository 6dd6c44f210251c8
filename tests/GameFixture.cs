using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Nethereum.Signer;
using Roshambo.Networking;
using ServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[CollectionDefinition("Game", DisableParallelization = true)]
public class GameCollection : ICollectionFixture<GameFixture> { }

/// <summary>
/// Settings once for every test: the server stand-in on a free loopback port, prefs in a fresh
/// folder, the game pointed at both.
/// </summary>
public class GameFixture
{
    static bool started;

    /// <summary>Builders of the scenes a test needs, by scene name (any case), run when it loads.</summary>
    public static readonly Dictionary<string, Action> OnLoad = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);

    public GameFixture()
    {
        if (started) return;
        started = true;
        // A device away from UTC: times from the server must be read as UTC.
        Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
        TimeZoneInfo.ClearCachedData();
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", GameServer.Start(0));
        GameHost.Configure();
        SceneManager.sceneLoaded += GameHost.BuildScene;
        SceneManager.sceneLoaded += (scene, mode) => { if (OnLoad.TryGetValue(scene.name, out var build)) build(); };
    }

    /// <summary>A fresh engine and a new program start: statics as at launch, prefs read again from disk.
    /// The scene builders set in OnLoad stay.</summary>
    public static void Restart()
    {
        Engine.Reset();
        PlayerPrefs.Reload();
        Static.username = Static.email = Static.walletAddress = Static.PrivateKey = Static.sessionToken = null;
        SetPassword(null);
        Static.playerData = null;
        Static.MatchHistory = null;
        Static.currentMatch = Static.nextMatch = MatchData.nullMatch;
        Static.BurnLists = new Dictionary<string, List<int>>();
        Storage.SavePW = false;
        CardSelection.SelectedCards.Clear();
        typeof(CardSelectController).GetField("currentIndex", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
        typeof(ServerManager).GetField("connected", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        typeof(Roshambo.Blockchain.CardFunctions).GetField("routinesRunning", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
    }

    /// <summary>A device with nothing stored, and no scene built but the host's.</summary>
    public static void ClearDevice()
    {
        Restart();
        OnLoad.Clear();
        Directory.CreateDirectory(Application.persistentDataPath);
        File.Delete(Path.Combine(Application.persistentDataPath, "prefs.json"));
        PlayerPrefs.Reload();
    }

    static void SetPassword(string password) => typeof(Static).GetField("password", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, password);

    public static string ActiveScene => SceneManager.GetActiveScene().name;

    /// <summary>Steps frames until the condition holds; fails after the timeout.</summary>
    public static void RunUntil(Func<bool> condition, double seconds = 10, string what = "condition")
    {
        Assert.True(Engine.Run(condition, seconds), "Timed out waiting for " + what);
    }

    public static void RunFor(double seconds) => Engine.Run(() => false, seconds);

    /// <summary>What the game logs while the action runs, logging on.</summary>
    public static string Logged(Action action)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        Debug.unityLogger.logEnabled = true;
        try { action(); }
        finally { Debug.unityLogger.logEnabled = false; Console.SetOut(console); }
        return output.ToString();
    }

    /// <summary>Starts the game from the Splash scene and waits for the main menu.</summary>
    public static void StartGame()
    {
        Restart();
        SceneManager.LoadScene("Splash");
        RunUntil(() => ActiveScene == "MainMenu", 10, "MainMenu");
    }

    public static string Unique(string name) => name + Guid.NewGuid().ToString("N").Substring(0, 6);

    /// <summary>A player known to the server (password "secret" + name), with a new wallet.</summary>
    public static User ServerUser(string name, EthECKey key = null)
    {
        var user = new User
        {
            username = name, email = name + "@example.com", passwordHash = Hasher.Hash("secret" + name),
            publickey = (key ?? EthECKey.GenerateKey()).GetPublicAddress(),
        };
        lock (GameServer.Lock)
        {
            foreach (var type in GameServer.CardTypes) GameServer.GiveCards(user, type, GameServer.StartingCardsPerType);
            GameServer.Users.Add(user);
        }
        return user;
    }

    /// <summary>A match on the server between two players, running its first round.</summary>
    public static Match ServerMatch(User first, User second, string status = "active", string firstLayout = "", string secondLayout = "")
    {
        var match = new Match
        {
            id = Guid.NewGuid().ToString("N"), type = "short", status = status, roundLength = GameServer.ShortRound,
            players = new[] { first.username, second?.username ?? "" }, layouts = new[] { firstLayout, secondLayout },
        };
        if (status != "waiting")
        {
            match.start = match.roundStart = DateTime.UtcNow;
            match.currentRound = 1;
        }
        lock (GameServer.Lock) GameServer.Matches.Add(match);
        return match;
    }

    public const string FullLayout = "[true,true,true,true,true,true,true,true,true]";

    /// <summary>A player known to the server, with a wallet whose key is stored on this device.</summary>
    public static User NewPlayer(string name, bool savePassword = false)
    {
        var key = EthECKey.GenerateKey();
        var user = ServerUser(name, key);
        Restart();
        OnLoad.Clear();
        Storage.Init();
        Static.username = name;
        Static.email = user.email;
        Static.walletAddress = user.publickey;
        Static.PrivateKey = Nethereum.Hex.HexConvertors.Extensions.HexByteConvertorExtensions.ToHex(key.GetPrivateKeyAsBytes(), true);
        SetPassword("secret" + name);
        Storage.SavePW = savePassword;
        Storage.SaveUserData();
        return user;
    }

    /// <summary>Starts the game and signs the stored player in (quick login), up to the game menu with the player's data.</summary>
    public static void SignIn(User user)
    {
        StartGame();
        Engine.Post(() => Static.routines.StartCoroutine(ServerManager.automateLogin(user.email, "secret" + user.username)));
        RunUntil(() => ActiveScene == "GameMenu" && Static.playerData != null, 10, "GameMenu");
    }
}
