/*
 * A thin layer over ZPlayerPrefs that persists account data, each game's last move and the burn
 * lists between sessions. Init sets ZPlayerPrefs up with its password and salt. SaveUserData and
 * LoadUserData copy the account fields between Static and the prefs, and loading also reloads the
 * burn lists. The per-game helpers keep a move under keys built from the game id.
 */
using Newtonsoft.Json;
using UnityEngine;
using System.Collections.Generic;
using Roshambo.Scripts.Gameplay;

/*
 * ===================== [ Storage Wrapper for ZPlayerPrefs ] =====================
 *Handles connection data for protectd data during local persitance. 
 */

public class Storage {

    public static bool SavePW = false;

    /// <summary>
    /// These are the short pref keys. SAVE_PW holds the same text as the public SAVEPASSWORD.
    /// </summary>
    private static string USERNAME = "un", EMAIL = "em", PUBLIC_KEY = "puk", PRIVATE_KEY = "prk", PASSWORD = "pw", SAVE_PW="spw", BURN_LIST = "bl";


    public static string SAVEPASSWORD = "spw";
    public static string FIRSTTIME_FLAG = "first";

    /// <summary>
    /// The keys are built per game, so the moves of different games don't collide. For example,
    /// game id "42" gives "LT42" and "LI42".
    /// </summary>
    private static string lastType(string gameid) { return "LT"+gameid; }
    private static string lastID(string gameid) { return "LI" + gameid; }

    public static void Init() {
        ZPlayerPrefs.Initialize("PLACEHOLDER_PREFS_PASSWORD", "PLACEHOLDER_PREFS_SALT");
    }

    /* Save info locally when staying connected etc. 
     * Encode Wallet type for future proofing
    */
    public static void SaveUserData() {
        ZPlayerPrefs.SetString(USERNAME, Static.username);
        ZPlayerPrefs.SetString(EMAIL, Static.email);
        ZPlayerPrefs.SetString(PUBLIC_KEY, Static.walletAddress);
        ZPlayerPrefs.SetString(PRIVATE_KEY, Static.PrivateKey);
        ZPlayerPrefs.SetInt(SAVE_PW, SavePW ? 1 : 0);
        // The password is written only when SavePW is true, and LoadUserData reads it back only
        // under the same flag.
        if(SavePW){
            ZPlayerPrefs.SetString(PASSWORD, Static.password);
        }
        ZPlayerPrefs.Save();
        Debug.Log("Saved User Data");
    }

    /* return informaton about logged in user, wallet etc. */
    public static void LoadUserData() {
        Static.username = ZPlayerPrefs.GetString(USERNAME);
        Static.email = ZPlayerPrefs.GetString(EMAIL);
        Static.walletAddress = ZPlayerPrefs.GetString(PUBLIC_KEY);
        Static.PrivateKey = ZPlayerPrefs.GetString(PRIVATE_KEY);
        SavePW = ZPlayerPrefs.GetInt(SAVE_PW) == 1;
        if (SavePW) {
            Static.password = ZPlayerPrefs.GetString(PASSWORD);
        }

        // Loading user data also refreshes Static.BurnLists from the prefs.
        loadBurnCards();
    }


    /* Return if wallet is logged in locally */
    public static bool WalletDataExists() {
        // Only the two wallet fields are checked here. UserDataExists below also requires username
        // and email.
        return Static.walletAddress != "" && Static.PrivateKey != "";
    }

    /* Return if player is logged in locally */
    public static bool UserDataExists() {
        return Static.username != ""
                    &&  Static.email != ""  
                    && Static.walletAddress != "" 
                    && Static.PrivateKey != "";
    }

    public static void saveLastMove(string gameid, RSBE.TYPE type, int id) {
        // The type is stored as its 1–3 integer. Unlike saveBurnCards, this doesn't call
        // ZPlayerPrefs.Save.
        ZPlayerPrefs.SetInt(lastType(gameid), RSBE.TypeToInt(type));
        ZPlayerPrefs.SetInt(lastID(gameid), id);
    }

    public static RSBE.TYPE getLastMoveType(string gameid) {
        // When no move is stored for the game, the result is NONE without going through IntToType.
        if(ZPlayerPrefs.HasKey(lastType(gameid))) {
            return RSBE.IntToType(ZPlayerPrefs.GetInt(lastType(gameid)));
        }
        return RSBE.TYPE.NONE;
    }
    
    public static int getLastMoveID(string gameid) {
        string key = lastID(gameid);
        if(ZPlayerPrefs.HasKey(key)) {
            return ZPlayerPrefs.GetInt(key);
        }
        // -1 means no id is stored for this game.
        return -1;
    }

    public static void clearLastMove(string gameid) {
        ZPlayerPrefs.DeleteKey(lastType(gameid));
        ZPlayerPrefs.DeleteKey(lastID(gameid));
    }

    public static void saveBurnCards(){
        string saveStr = JsonConvert.SerializeObject(Static.BurnLists);

        Debug.Log("Save burn lists: " + saveStr);

        ZPlayerPrefs.SetString(BURN_LIST, saveStr);
        ZPlayerPrefs.Save();
    }

    public static void loadBurnCards(){
        // When the deserialized result is null, the current Static.BurnLists is kept unchanged.
        Dictionary<string, List<int>> burnLists = JsonConvert.DeserializeObject<Dictionary<string, List<int>>>(ZPlayerPrefs.GetString(BURN_LIST));
        if (burnLists != null) {
            Static.BurnLists = burnLists;
        }
    }
}
