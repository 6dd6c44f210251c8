/*
 * Process-wide static storage that lives across scene loads and is shared by the game's scripts.
 * It holds the client version, the logged-in user's account and wallet fields, match and player
 * data, the server endpoints and a few UI flags. Storage fills and saves the account fields and
 * BurnLists, and Routines.waitAndDo runs its coroutines on the routines field.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP.SocketIO.Events;
using SimpleJSON;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Roshambo;
using Roshambo.Scripts.Gameplay;

/*
 * ===================== [ Static ] =====================
 * Static storage shared across scenee
*/
public class Static {
    // Client Version
    public static int MajorVersion = 0;
    /// <summary>
    /// Together with MajorVersion and Revision, this makes the client version 0.1.5.
    /// </summary>
    public static int MinorVersion = 1;
    public static int Revision = 5;


    // Card Data
    internal static JSONNode cards = null;

    // Game data storage
    public static string result = "NO RESULT";
    public static GameObject mainBg;    // main scene background
    public static Modal modal;
    public static SocketIOClient socketClient;

    /// <summary>
    /// Routines.waitAndDo starts its coroutines on this object, so it has to be set before any
    /// delayed call.
    /// </summary>
    public static MonoBehaviour routines;
    // Data Storage
    public static string username;
    public static string email;
    public static string sessionToken;
    public static string walletAddress;
    public static string PrivateKey;
    public static string encryptedJSON;
    public static string mnemonic; // non blanl if we are creating a new wallet
    internal static string password;

    public static CardGrid playerGrid;
    public static CardGrid opponentGrid;
    public static TimeSpan serverTimeOffset;

    public static List<MatchData> MatchHistory;
    public static PlayerData playerData;
    public static PlayerData opponentData;
    /// <summary>
    /// Both match slots start as the MatchData.nullMatch sentinel, not null.
    /// </summary>
    public static MatchData currentMatch = MatchData.nullMatch;
    public static MatchData nextMatch = MatchData.nullMatch;
    public static GameplayManager gameplay = null;
    public static double balance = 0.0;
    public static int season = 1;
    /// <summary>
    /// This is keyed by string, with a list of integers per key. Storage saves it as JSON, and
    /// Storage.loadBurnCards replaces the whole dictionary when it loads.
    /// </summary>
    public static Dictionary<string, List<int>> BurnLists =  new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<int>>();
    public static Texture2D qrImage;
    public static string qrData;

    public static bool mouseCanDrag = true;

    public static int timeAfterAction = 1;

    
    public static string serverUrl = "http://203.0.113.10:8080";
    public static string EthNetworkURL = "https://rinkeby.infura.io/v3/YOUR_INFURA_PROJECT_ID";
    public static int TOKEN_COST = 500;

    /// <summary>
    /// This returns its argument unchanged, which lets a lambda be written where a SocketIOCallback
    /// is expected.
    /// </summary>
    public static BestHTTP.SocketIO.Events.SocketIOCallback callback(BestHTTP.SocketIO.Events.SocketIOCallback action) {
        return action;
    }
}
