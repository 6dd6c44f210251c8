/*
 * Covers the game menu, card selection, public matchmaking and active-match list against
 * GameServer, using the same "Game" collection and frame-pumping helpers. Each test signs in
 * through a GameMenu OnLoad hook and waits until match history has loaded. It then moves between
 * scenes and checks both the screens and the server's records of matches, stars and layouts. Each
 * scene load builds new controllers, so after a reload the tests fetch the menu from
 * ServerManager.gameMenuController or re-read fields, and do not reuse earlier references.
 */
using System;
using System.Linq;
using Roshambo.Scripts.Gameplay;
using ServerStandIn;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static GameFixture;

[Collection("Game")]
public class MenuTests
{
    /// <summary>
    /// Returns the menu built on sign-in. Waiting for MatchHistory also ensures match data is ready
    /// before any test starts a match.
    /// </summary>
    static GameMenuController SignInToGameMenu(User user)
    {
        GameMenuController gm = null;
        OnLoad["GameMenu"] = () => gm = Scenes.BuildGameMenu();
        SignIn(user);
        RunUntil(() => Static.MatchHistory != null, 5, "match history");
        return gm;
    }

    /// <summary>Loads the scene and lets its objects start.</summary>
    static void Open(string scene)
    {
        SceneManager.LoadScene(scene);
        RunUntil(() => ActiveScene == scene);
        RunFor(0.1);
    }

    [Fact]
    public void GameMenuAsksForCardsOpensMatchSelectAndScreensAndSendsDebtorsToCardDebt()
    {
        var user = NewPlayer(Unique("gus"));
        // Both sides get a full layout so the match can be started later in the test.
        var match = ServerMatch(user, ServerUser(Unique("ann")), firstLayout: FullLayout, secondLayout: FullLayout);
        var gm = SignInToGameMenu(user);
        // With no card chosen, a new match shows the no-cards modal and then moves to CardSelect.
        gm.NewMatchPressed();
        Assert.Equal(Lang.Say("no_cards_selected_header"), Scenes.ModalHeader);
        RunUntil(() => ActiveScene == "CardSelect");

        Open("GameMenu");
        // Reloading GameMenu builds a new controller, which ServerManager holds. After one card is
        // auto-selected into slot 0, a new match opens MatchSelect in place of GameMode.
        gm = Roshambo.Networking.ServerManager.gameMenuController;
        Static.playerData.AutoSelectCard(RSBE.TYPE.ROCK, 0, Static.playerData.nextCardSelection);
        gm.NewMatchPressed();
        Assert.True(Scenes.Field<Menu>(gm, "MatchSelect").gameObject.activeSelf);
        Assert.False(Scenes.Field<Menu>(gm, "GameMode").gameObject.activeSelf);
        // Toggle index 1 selects the LONG match type.
        gm.MatchTypeToggle(1);
        Assert.Equal(RSBE.MATCH_TYPE.LONG, Scenes.Field<RSBE.MATCH_TYPE>(gm, "nextMatchType"));
        foreach (var (open, scene) in new (Action, string)[] { (gm.OpenCardSelect, "CardSelect"), (gm.OpenProfile, "Profile"), (gm.OpenMarketPlace, "MarketPlace") })
        {
            open();
            RunUntil(() => ActiveScene == scene);
        }
        Open("GameMenu");
        // Picks the seeded match from the loaded history as the next match. Starting it must open
        // Gameplay with that match current.
        Static.nextMatch = Static.MatchHistory.Single(m => m.id == match.id);
        Roshambo.Networking.ServerManager.gameMenuController.StartMatch();
        RunUntil(() => ActiveScene == "Gameplay" && Static.currentMatch.id == match.id);

        // Debt set on the server is read again when GameMenu loads: the menu redirects to
        // CardDebtManager, shows the debt modal and copies the debt of 2 into local player data.
        lock (GameServer.Lock) user.cardDebt = 2;
        SceneManager.LoadScene("GameMenu");
        RunUntil(() => ActiveScene == "CardDebtManager");
        Assert.Equal(Lang.Say("CardDebt_header"), Scenes.ModalHeader);
        Assert.Equal(2, Static.playerData.cardDebt);
    }

    [Fact]
    public void DraggingATypeOntoASlotPicksACardAndTheDropdownEntersTheChosenMatch()
    {
        var user = NewPlayer(Unique("cyd"));
        var bob = ServerUser(Unique("bob"));
        var match = ServerMatch(user, bob, secondLayout: FullLayout);
        CardSelectController cs = null;
        OnLoad["CardSelect"] = () => cs = Scenes.BuildCardSelect();
        SignInToGameMenu(user);
        Open("CardSelect");

        var selector = Scenes.Field<CardSelector>(cs, "cardSelector");
        var grid = Scenes.Field<CardGrid>(cs, "SelectionGrid");
        // Adds a rock drag handle wired to the selector. Pressing it starts a drag, hovering zone
        // 4 (the centre of the 3×3 grid) targets it, and mouse-up on the controller drops.
        var handle = Scenes.Add<DragHandeler>(cs.gameObject, "RockHandle");
        Scenes.Wire(handle, "selector", selector);
        Scenes.Wire(handle, "type", RSBE.TYPE.ROCK);
        Assert.Equal("3", Scenes.Text(selector, "RockCount"));
        handle.OnPointerDown(null);
        grid.dropZones[4].SendMessage("OnMouseEnter");
        cs.SendMessage("OnMouseUp");
        // The drop fills slot 4 of the next-match selection, lowers the rock count from 3 to 2 and
        // puts one card on the grid.
        Assert.Equal(RSBE.TYPE.ROCK, Static.playerData.nextCardSelection.cards[4].type);
        Assert.Equal("2", Scenes.Text(selector, "RockCount"));
        Assert.Single(grid.CardList);
        // With "Next Match" selected, starting goes back to GameMenu with MatchSelect open.
        cs.StartMatchPressed();
        RunUntil(() => ActiveScene.Equals("GameMenu", StringComparison.OrdinalIgnoreCase));
        RunFor(0.1);
        var menu = Roshambo.Networking.ServerManager.gameMenuController;
        Assert.True(Scenes.Field<Menu>(menu, "MatchSelect").gameObject.activeSelf);
        Assert.False(Scenes.Field<Menu>(menu, "GameMode").gameObject.activeSelf);

        Open("CardSelect");
        // The reloaded scene has a new grid and selector, so they are fetched again and zone 4 is
        // hovered again.
        selector = Scenes.Field<CardSelector>(cs, "cardSelector");
        grid = Scenes.Field<CardGrid>(cs, "SelectionGrid");
        grid.dropZones[4].SendMessage("OnMouseEnter");
        var dropdown = Scenes.Field<TMP_Dropdown>(cs, "matchSelector");
        // Option 0 is the next match. Each active match is listed as the first five characters of
        // its id, "... vs." and the opponent's username.
        Assert.Equal(new[] { "Next Match", match.id.Substring(0, 5) + "... vs." + bob.username }, dropdown.options.Select(o => o.text));
        // Choosing the match switches to that match's own selection, which is still empty, and
        // relabels the start button.
        dropdown.value = 1;
        Assert.Equal(Lang.Say("Enter Match"), Scenes.Text(cs, "startMatchLabel"));
        Assert.Empty(grid.CardList);
        selector.StartDrag(RSBE.TYPE.PAPER);
        cs.SendMessage("OnMouseUp");
        // Once the match has a selection its option gets a "* " prefix, and the card is stored
        // under the match id, not in the next-match selection.
        Assert.Equal("* " + match.id.Substring(0, 5) + "... vs." + bob.username, dropdown.options[1].text);
        Assert.Equal(RSBE.TYPE.PAPER, Static.playerData.CardSelectionsByMatchID[match.id].cards[4].type);

        // On reload the dropdown keeps the chosen match and the grid shows its stored paper card.
        Open("CardSelect");
        grid = Scenes.Field<CardGrid>(cs, "SelectionGrid");
        Assert.Equal(1, Scenes.Field<TMP_Dropdown>(cs, "matchSelector").value);
        Assert.Equal(Lang.Say("Enter Match"), Scenes.Text(cs, "startMatchLabel"));
        Assert.Equal(RSBE.TYPE.PAPER, Assert.Single(grid.CardList).data.type);
        cs.StartMatchPressed();
        RunUntil(() => ActiveScene == "Gameplay");
        // The layout sent for the first player is nine booleans, one per slot, true only at slot
        // 4.
        Assert.Equal("[false,false,false,false,true,false,false,false,false]", match.layouts[0]);
    }

    [Fact]
    public void PublicMatchNeedsThreeStarsSendsThemAndPairsWithASecondPlayer()
    {
        var user = NewPlayer(Unique("pam"));
        var gm = SignInToGameMenu(user);
        Static.playerData.AutoSelectCard(RSBE.TYPE.SCISSORS, 2, Static.playerData.nextCardSelection);
        // Below the needed stars a public match is refused with a modal. Restoring the server's
        // count lets it go ahead.
        Static.playerData.stars = 2;
        gm.PublicMatchPressed();
        Assert.Equal(Lang.Say("not_enough_stars_header"), Scenes.ModalHeader);

        Static.playerData.stars = user.stars;
        gm.PublicMatchPressed();
        // The star transfer goes through the blockchain progress panel. When it finishes the
        // active matches menu opens, the server has deducted MatchStars and recorded a waiting
        // match with this player first.
        Assert.Equal(Lang.Say("star_transfer_message"), Scenes.Text(Scenes.Field<BlockchainProcess>(Static.modal, "blockchainProcess"), "message"));
        RunUntil(() => Scenes.Field<Menu>(gm, "ActiveMatchesMenu").gameObject.activeSelf, 10, "active matches");
        Assert.Equal(5 - GameServer.MatchStars, user.stars);
        var match = GameServer.Matches.Single(m => m.players[0] == user.username);
        Assert.Equal("waiting", match.status);

        // A second socket client asks for a public match and then starts this match with a full
        // layout. That makes the match active and moves the first player into Gameplay.
        var bob = new Opponent(Unique("bob"));
        bob.Emit("Public");
        RunUntil(() => bob.Got("new_match_response") != null);
        bob.Emit("start_match", match.id, ("card_pos_array", FullLayout));
        RunUntil(() => ActiveScene == "Gameplay", 10, "Gameplay");
        Assert.Equal("active", match.status);
        // Slot 2 holds the auto-selected scissors, so only index 2 of the first player's layout is
        // true.
        Assert.Equal("[false,false,true,false,false,false,false,false,false]", match.layouts[0]);
        Assert.Contains(bob.received, r => r.name == "start_match_response" && (string)r.data["username"] == bob.user.username);
        bob.Close();
    }

    [Fact]
    public void ActiveMatchListShowsARowPerActiveOrWaitingMatchAndEntersOrQuitsThem()
    {
        var user = NewPlayer(Unique("amy"));
        var gm = SignInToGameMenu(user);
        var controller = Scenes.Field<Menu>(gm, "ActiveMatchesMenu").GetComponent<ActiveMatchController>();
        gm.OpenActiveMatches();
        RunUntil(() => controller.gameObject.activeSelf);
        RunFor(0.1);
        var none = Scenes.Field<TextMeshProUGUI>(controller, "noMatchesMessage");
        // With no matches, only the no-active-matches message shows.
        Assert.True(none.gameObject.activeSelf);
        Assert.Equal(Lang.Say("no_active_matches"), none.text);

        var bob = ServerUser(Unique("bob"));
        var active = ServerMatch(user, bob, secondLayout: FullLayout);
        // One active, one waiting without an opponent and one completed match. Refresh must list
        // only the first two.
        var waiting = ServerMatch(user, null, "waiting");
        ServerMatch(user, bob, "COMPLETED");
        controller.Refresh();
        var content = Scenes.Field<GameObject>(controller, "ScrollContent");
        RunUntil(() => content.GetComponentsInChildren<MatchListing>().Length == 2);
        Assert.False(none.gameObject.activeSelf);
        var rows = content.GetComponentsInChildren<MatchListing>();
        var activeRow = rows.Single(r => r.match.id == active.id);
        var waitingRow = rows.Single(r => r.match.id == waiting.id);
        // The name is the first eight characters of the id plus "...". The type text "Short "
        // keeps its trailing space, and a match that has not begun shows the waiting text instead
        // of a start date.
        Assert.Equal(active.id.Substring(0, 8) + "...", Scenes.Text(activeRow, "matchName"));
        Assert.Equal(bob.username, Scenes.Text(activeRow, "opponentName"));
        Assert.Equal("Short ", Scenes.Text(activeRow, "matchType"));
        Assert.Equal("2m", Scenes.Text(activeRow, "roundLength"));
        Assert.Equal("0", Scenes.Text(activeRow, "rounds"));
        Assert.NotEqual(Lang.Say("waiting_to_start"), Scenes.Text(activeRow, "startDate"));
        Assert.Equal(Lang.Say("waiting_to_start"), Scenes.Text(waitingRow, "startDate"));

        // Quitting a waiting match marks it aborted on the server, and entering the active one
        // opens Gameplay.
        waitingRow.QuitMatch();
        RunUntil(() => waiting.status == "aborted");
        activeRow.EnterMatch();
        RunUntil(() => ActiveScene == "Gameplay");
    }
}
