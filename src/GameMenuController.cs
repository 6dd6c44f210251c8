/*
 * Runs the game-menu scene. It registers itself with ServerManager, switches between child menus
 * by hiding the current one, and routes buttons to other scenes or to match requests. On start it
 * refreshes user data and sends players with card debt to the CardDebtManager scene. Starting a
 * new or public match first requires a non-empty next-card selection. A public match also needs
 * three stars, which are sent to the server before the socket request is emitted and the
 * active-matches list is shown.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

using static RSBE;
using Roshambo.Networking;

public class GameMenuController : MonoBehaviour
{
    public MatchData nextMatch;
    /// <summary>
    /// Only one menu is meant to be active; ShowMenu hides this one before activating the next.
    /// </summary>
    private Menu currentMenu;
    [SerializeField] private Menu GameMode;
    [SerializeField] private Menu ActiveMatchesMenu;
    [SerializeField] private Menu MatchDetails;
    [SerializeField] private Menu MatchSelect;
    [SerializeField] GameObject Counter;

    ActiveMatchController activeMatchController;

    BestHTTP.SocketIO.Socket socket;
    MATCH_TYPE nextMatchType;

    void Awake()
    {
        // Registered here so static code such as LoadWithNewMatchMenu can reach the instance in a
        // freshly loaded scene.
        ServerManager.gameMenuController = this;
        socket = ServerManager.socket;

        

        // Menu components deactivate themselves in Awake, so GameMode is made visible again by
        // ShowGamemode in Start.
        currentMenu = GameMode;
    }
    void Start() {
        ShowGamemode();
        Static.mainBg.SetActive(true);
        ServerManager.GetMatchDetails();
        activeMatchController = ActiveMatchesMenu.GetComponent<ActiveMatchController>();

        RefreshUserAndCheckCardDebt();

        DebugPanel.Watch("Burn List Count", Static.BurnLists.Count);

        Roshambo.Blockchain.CardFunctions.CheckMatchesToBurnCards();

    }

    private void RefreshUserAndCheckCardDebt()
    {
        ServerManager.RefreshUserdata(()=>{
            if(Static.playerData.cardDebt > 0)
            {
                SceneManager.LoadScene("CardDebtManager");
                Static.modal.ShowMessage(Lang.Say("CardDebt_header"),Lang.Say("CardDebt_body"));
            }
        });
    }

    public static IEnumerator LoadWithNewMatchMenu()
    {
        SceneManager.LoadScene("Gamemenu");
        // Waiting one frame lets the new scene finish loading, by which time its controller's
        // Awake has replaced ServerManager.gameMenuController.
        yield return null;//wait for load
        var gameMenu = ServerManager.gameMenuController;//Need new reference to the loaded Controller
        gameMenu.ShowMenu(gameMenu.MatchSelect);
    }

    public void ShowMenu(Menu menu)
    {
        currentMenu.gameObject.SetActive(false);
        menu.gameObject.SetActive(true);
        currentMenu = menu;
    }

    public void ShowGamemode()
    {
        Counter.SetActive(true);
        ShowMenu(GameMode);
    }

    public void OpenCardSelect()
    {
        SceneManager.LoadScene("CardSelect");
    }

    public void OpenProfile()
    {
        SceneManager.LoadScene("Profile");
    }

    public void OpenMarketPlace()
    {
        SceneManager.LoadScene("MarketPlace");
    }

    public void StartMatch()
    {
        // Fetches the latest data for Static.nextMatch and makes it the current match before the
        // Gameplay scene loads.
        StartCoroutine(ServerManager.GetMatchData(Static.nextMatch.id,nextMatch=>{
            Static.currentMatch = nextMatch;
            nextMatch = null;
            SceneManager.LoadScene("Gameplay");
        }));
    }

    public void OpenActiveMatches()
    {
        StartCoroutine(ServerManager.UpdateMatchHistory(()=>{
            activeMatchController.LoadMatchListings();
            Counter.SetActive(false);
            ShowMenu(ActiveMatchesMenu);
        }));
        
    }

    public void NewMatchPressed()
    {
        checkForNextCards(Static.playerData.nextCardSelection,()=>{
            ShowMenu(MatchSelect);
        });
    }

    public void PublicMatchPressed()
    {
        Debug.Log($"Stars are: {Static.playerData.stars}");

        checkForNextCards(Static.playerData.nextCardSelection,()=>{
            // For example, a player with 2 stars gets the message ending in 3. With 3 or more
            // stars, 3 is passed on to JoinRandomMatch as its rounds argument.
            int starsNeeded = 3;
            if(Static.playerData.stars >= starsNeeded)
            {
                Debug.LogWarning($"player stars : {Static.playerData.stars}");

                JoinRandomMatch(starsNeeded);
            }
            else
            {
                Static.modal.ShowMessage(Lang.Say("not_enough_stars_header"),$"{Lang.Say("not_enough_stars_body")}{starsNeeded}");
            }
            
        });
    }

    void checkForNextCards(CardSelection selection, Action action)
    {
        // With an empty selection the action never runs; after the message the player is sent to
        // card selection.
        if(selection.Count == 0)
        {
            Static.modal.ShowMessage(Lang.Say("no_cards_selected_header"),Lang.Say("no_cards_selected"));
            OpenCardSelect();//Open card select so user can choose cards

            return;
        }

        action.Invoke();
    }

    void JoinRandomMatch(int rounds)
    {
        // The public match request is sent only when the callback reports success.
        Static.routines.StartCoroutine(ServerManager.sendStarsForNewMatch(rounds,(bool success)=>
        {
            if(success && success)//double check
            {
                RequestPublicMatch();        
            }
        }));
    }
    

    public void RequestPublicMatch()
    {
        // The token, wallet address and username identify the player to the server. match_type
        // comes from nextMatchType, which stays at its default value until MatchTypeToggle sets
        // it.
        var args = new Dictionary<string, string>(){
                    {"jwt_token", Static.sessionToken},
                    {"match_type", MatchTypeToString(nextMatchType)},
                    {"publickey", Static.walletAddress},
                    {"username", Static.username}
            };
        socket.Emit("Public",args);
        Debug.Log($"Request public match - Stars: {Static.playerData.stars}");
        OpenActiveMatches();
    }

    public void MatchTypeToggle(int value)
    {
        Debug.LogWarning($"Match type selected {value}");
        // Toggle values other than 0 or 1 leave the previous match type unchanged.
        switch(value)
        {
            case 0://SHORT
                nextMatchType = MATCH_TYPE.SHORT;
                break;
            case 1://LONG
                nextMatchType = MATCH_TYPE.LONG;
                break;
        }
    }
}
