/*
 * Plays matches against the in-process server through the Gameplay, Result and GameMenu scenes.
 * Each test makes a user, a server match and either an Opponent that emits moves or a plain server
 * user that never moves, then signs in with chosen cards and enters the match. Cards are played by
 * sending Unity messages to the play spot and the card, in place of real physics and mouse input.
 * Results are checked on both sides: client state such as BurnLists, star arcs, messages and
 * stored moves, and server state such as match.pending, status, winner and the users' card lists.
 * The last test checks DecideRound and MatchData parsing without any scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Roshambo.Blockchain;
using Roshambo.Networking;
using Roshambo.Scripts.Gameplay;
using ServerStandIn;
using TMPro;
using UnityEngine;
using Xunit;
using static GameFixture;
using static RSBE;

/// <summary>
/// Sharing the "Game" collection keeps these tests from running alongside the account tests, since
/// both change the same static game state.
/// </summary>
[Collection("Game")]
public class GameplayTests
{
    /// <summary>Signs the player in with the picked cards and enters the match's Gameplay scene.</summary>
    static GameplayManager Play(User user, Match match, params (TYPE type, int position)[] picks)
    {
        GameplayManager gm = null;
        // The builder must be registered before EnterMatch so that it runs when the Gameplay scene
        // loads and hands back its GameplayManager.
        OnLoad["Gameplay"] = () => gm = Scenes.BuildGameplay();
        SignIn(user);
        // Each pick goes into the next card selection at its grid position, in pick order; the
        // tests rely on the player grid's CardList following that order, so index 0 is the first
        // pick.
        foreach (var (type, position) in picks) Static.playerData.AutoSelectCard(type, position, Static.playerData.nextCardSelection);
        ServerManager.EnterMatch(match.id);
        RunUntil(() => ActiveScene == "Gameplay" && gm != null, 10, "Gameplay");
        // Once the manager exists, a further 0.2 of game time runs before the test acts on the
        // scene.
        RunFor(0.2);
        return gm;
    }

    static string Layout(params int[] positions) =>
        "[" + string.Join(",", Enumerable.Range(0, cardGridSize).Select(i => positions.Contains(i) ? "true" : "false")) + "]";

    static void PlayCard(GameplayManager gm, Card card)
    {
        // Telling playerPlace that the card's collider entered its trigger comes first, so that
        // the mouse down and up that follow release the card while it is already over the play
        // spot.
        Scenes.Field<GameObject>(gm, "playerPlace").SendMessage("OnTriggerEnter2D", card.GetComponent<Collider2D>());
        card.SendMessage("OnMouseDown");
        card.SendMessage("OnMouseUp");
    }

    /// <summary>The opponent's card has flown to the opponent's play spot and is placed.</summary>
    static void AssertOpponentCardPlaced(GameplayManager gm)
    {
        // Both checks are needed: placed must be set and the card must lie within 0.1 of
        // opponentPlace, so a card still flying there does not pass.
        RunUntil(() => gm.opponentCard != null && gm.opponentCard.placed, 5, "opponent's card placed");
        Assert.True((gm.opponentCard.transform.position - Scenes.Field<GameObject>(gm, "opponentPlace").transform.position).magnitude <= 0.1f);
    }

    static string Message(GameplayManager gm) => Scenes.Field<GameMessage>(gm, "gameMessage").GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void ARoundSendsTheMoveRevealsTheOpponentsCardWithTheResultAndTheNextRoundBegins()
    {
        var user = NewPlayer(Unique("ria"));
        var bob = new Opponent(Unique("bob"));
        // Only the opponent's layout is given, with cards at cells 1 and 6; the grid checks below
        // depend on those two cells.
        var match = ServerMatch(user, bob.user, secondLayout: Layout(1, 6));
        var gm = Play(user, match, (TYPE.ROCK, 0), (TYPE.PAPER, 1));
        Assert.Equal(user.username, Scenes.Text(Scenes.Field<StatBox>(gm, "PlayerStats"), "nameLabel"));
        Assert.Equal(bob.user.username, Scenes.Text(Scenes.Field<StatBox>(gm, "OpponentStats"), "nameLabel"));
        Assert.Equal("ROUND 1", Scenes.Text(gm, "RoundText"));
        Assert.Equal(3, Scenes.Stars(Scenes.Field<StarArc>(gm, "opponentStarArc")));
        // The pattern admits 01:00 to 02:59, so the clock must show less than three minutes left
        // but more than one.
        Assert.Matches(@"^0[12]:\d\d$", Scenes.Text(gm, "countdownClock"));
        var opponentCards = Scenes.Field<CardGrid>(gm, "opponentGrid").CardList;
        Assert.Equal(2, opponentCards.Count);
        // The card at cell 1 is kept so the test can later show that the revealed card is this
        // same object, not a new one.
        var slotCard = opponentCards.Single(c => c.data.position == 1);

        var flipped = Scenes.Field<CardGrid>(gm, "playerGrid").CardList[1];
        flipped.AnimatedFlip();
        // The flip has ended when the card's back shows and its x scale is back to 1.
        RunUntil(() => Scenes.Field<GameObject>(flipped, "cardBack").activeSelf && flipped.transform.localScale.x == 1, 3, "card flipped");

        var card = Scenes.Field<CardGrid>(gm, "playerGrid").CardList[0];
        PlayCard(gm, card);
        // The move counts as confirmed once the card's id is listed in BurnLists under the match;
        // the server's pending move and the locally stored move type must agree with it.
        RunUntil(() => Static.BurnLists.ContainsKey(match.id), 5, "own move confirmed");
        Assert.Equal(new[] { card.data.id }, Static.BurnLists[match.id]);
        Assert.Equal(card.data.id, match.pending[0].card);
        Assert.Equal(TYPE.ROCK, Storage.getLastMoveType(match.id));

        // The server's card lists name the type SCISSOR while the client's enum uses SCISSORS; the
        // card goes to cell 1, the kept card, and rock beats scissors.
        int bobCard = bob.user.cards["SCISSOR"][0];
        bob.Emit("move", match.id, ("card_number", bobCard), ("card_position", 1));
        AssertOpponentCardPlaced(gm);
        RunUntil(() => Message(gm) == Lang.Say("YOU WIN"), 5, "round result");
        Assert.Same(slotCard, gm.opponentCard);
        Assert.Equal(TYPE.SCISSORS, gm.opponentCard.data.type);
        Assert.Equal(bobCard, gm.opponentCard.data.id);
        Assert.Equal(4, Scenes.Stars(Scenes.Field<StarArc>(gm, "playerStarArc")));
        Assert.Equal("ROUND 2", Scenes.Text(gm, "RoundText"));
        // The next round has begun once the server has burned the played card from the user's ROCK
        // list and the opponent's card is cleared; the player may then place and drag again.
        RunUntil(() => !user.cards["ROCK"].Contains(card.data.id) && gm.opponentCard == null, 10, "next round");
        Assert.False(gm.player.hasPlaced);
        Assert.True(Static.mouseCanDrag);
        bob.Close();
    }

    [Fact]
    public void TheDecidingRoundShowsTheResultSceneThenExitsToGameMenu()
    {
        var user = NewPlayer(Unique("val"));
        var bob = new Opponent(Unique("bob"));
        // With one card per side at cell 4, the test expects this single paper-against-rock
        // exchange to end the match, with the first player, the user, recorded as winner "1".
        var match = ServerMatch(user, bob.user, secondLayout: Layout(4));
        ResultController result = null;
        // The Result builder is registered before play starts so the controller is captured when
        // that scene loads.
        OnLoad["Result"] = () => result = Scenes.BuildResult();
        var gm = Play(user, match, (TYPE.PAPER, 4));
        PlayCard(gm, Scenes.Field<CardGrid>(gm, "playerGrid").CardList[0]);
        bob.Emit("move", match.id, ("card_number", bob.user.cards["ROCK"][0]), ("card_position", 4));
        RunUntil(() => ActiveScene == "Result", 10, "Result");
        RunFor(0.1);
        Assert.Equal("1", match.winner);
        Assert.Equal(Lang.Say("YOU WIN"), Scenes.Text(result, "ResultText"));
        Assert.Equal(user.username, Scenes.Text(Scenes.Field<StatBox>(result, "playerStats"), "nameLabel"));
        Assert.Equal(bob.user.username, Scenes.Text(Scenes.Field<StatBox>(result, "opponentStats"), "nameLabel"));
        // The result arcs are expected to show 4 stars for the player and 2 for the opponent.
        Assert.Equal(4, Scenes.Stars(Scenes.Field<StarArc>(result, "playerStarArc")));
        Assert.Equal(2, Scenes.Stars(Scenes.Field<StarArc>(result, "opponentStarArc")));
        result.Exit();
        RunUntil(() => ActiveScene == "GameMenu");
        bob.Close();
    }

    [Fact]
    public void TimeUpShowsItsMessageQuitsBurnsTheUsedCardAndReturnsTheRestToTheNextSelection()
    {
        var user = NewPlayer(Unique("tim"));
        var bob = ServerUser(Unique("bob"));
        var match = ServerMatch(user, bob, secondLayout: Layout(0));
        // Setting roundStart a full roundLength back makes the round already expired when the
        // scene opens; the plain server user never moves, so time runs out even though a card is
        // played.
        match.roundStart = DateTime.UtcNow.AddSeconds(-match.roundLength);
        var gm = Play(user, match, (TYPE.ROCK, 0), (TYPE.PAPER, 1));
        var card = Scenes.Field<CardGrid>(gm, "playerGrid").CardList[0];
        PlayCard(gm, card);
        RunUntil(() => Scenes.ModalHeader == Lang.Say("time_up_header"), 15, "time up");
        // After the time-up modal the match must be aborted on the server and the player back in
        // GameMenu.
        RunUntil(() => ActiveScene == "GameMenu" && match.status == "aborted");
        // The played card is still burned on the server and its list dropped from BurnLists, while
        // the unplayed PAPER card stays at cell 1 of the next selection.
        RunUntil(() => !user.cards["ROCK"].Contains(card.data.id) && !Static.BurnLists.ContainsKey(match.id), 5, "burn");
        Assert.Equal(TYPE.PAPER, Static.playerData.nextCardSelection.cards[1].type);
    }

    [Fact]
    public void GoHomeLeavesTheMatchRunning()
    {
        var user = NewPlayer(Unique("hal"));
        var match = ServerMatch(user, ServerUser(Unique("bob")), secondLayout: Layout(0));
        var gm = Play(user, match, (TYPE.ROCK, 0));
        // Going home only leaves the scene; the server match must stay active.
        gm.GoHome();
        RunUntil(() => ActiveScene == "GameMenu");
        Assert.Equal("active", match.status);
    }

    [Fact]
    public void RejoiningRestoresTheOwnCardFromTheStoredMoveAndPlacesTheOpponents()
    {
        var user = NewPlayer(Unique("joy"));
        var bob = ServerUser(Unique("bob"));
        int rock = user.cards["ROCK"][0];
        var match = ServerMatch(user, bob, firstLayout: Layout(1), secondLayout: Layout(3, 5));
        // Both pending moves are on the server already and the own move is also stored on the
        // device, as when a player returns mid-round.
        match.pending[0] = new Move { card = rock, position = 0, type = "ROCK" };
        match.pending[1] = new Move { card = bob.cards["PAPER"][0], position = 3, type = "PAPER" };
        Storage.saveLastMove(match.id, TYPE.ROCK, rock);
        PlayerPrefs.Save();
        // The pick for this join is a SCISSORS card, so a ROCK card in the player's spot can only
        // have come from the stored move.
        var gm = Play(user, match, (TYPE.SCISSORS, 2));
        RunUntil(() => gm.opponentCard != null && gm.playerCard != null, 5, "moves restored");
        AssertOpponentCardPlaced(gm);
        // Rejoining must leave the server's layouts unchanged.
        Assert.Equal(new[] { Layout(1), Layout(3, 5) }, match.layouts);
        Assert.Equal(TYPE.ROCK, gm.playerCard.data.type);
        Assert.True(gm.player.hasPlaced);
        Assert.True(gm.opponent.hasPlaced);
        // With both moves placed, dragging stays off for the rest of the round.
        Assert.False(Static.mouseCanDrag);
    }

    [Fact]
    public void FinishedMatchesStillListedAreBurnedOnTheGameMenu()
    {
        var user = NewPlayer(Unique("ben"));
        var match = ServerMatch(user, ServerUser(Unique("bob")), "COMPLETED");
        int[] used = { user.cards["ROCK"][0], user.cards["PAPER"][0] };
        // Burn lists saved to storage for a match the server lists as COMPLETED are expected to be
        // burned once GameMenu loads after sign-in, removing both cards from the user's server
        // lists.
        Static.BurnLists[match.id] = used.ToList();
        Storage.saveBurnCards();
        OnLoad["GameMenu"] = () => Scenes.BuildGameMenu();
        SignIn(user);
        RunUntil(() => !Static.BurnLists.ContainsKey(match.id), 10, "burn");
        Assert.DoesNotContain(used[0], user.cards["ROCK"]);
        Assert.DoesNotContain(used[1], user.cards["PAPER"]);
        bool? reported = null;
        // A match id with no burn list reports false to the callback.
        CardFunctions.BurnCardsForMatch("no-such-match", ok => reported = ok);
        Assert.False(reported);

        int slow = user.cards["ROCK"][1];
        Static.BurnLists["slow"] = new() { slow };
        var log = Logged(() =>
        {
            CardFunctions.BurnCardsForMatch("slow", ok => reported = ok);
            // Holding GameServer.Lock for 2.5 of game time keeps the server from answering the
            // burn; the log must still show one attempt for that card, not a second one after the
            // delay, and the callback then reports true.
            lock (GameServer.Lock) RunFor(2.5);
            RunUntil(() => reported == true, 5, "slow burn");
        });
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, $"Burn attempt on {slow} "));
        Assert.DoesNotContain(slow, user.cards["ROCK"]);
        // After a restart and reload, the finished match's list must not come back from storage.
        Restart();
        Storage.Init();
        Storage.LoadUserData();
        Assert.False(Static.BurnLists.ContainsKey(match.id));
    }

    [Fact]
    public void ActivatedComputerOpponentPlacesACardBeforeTheRoundRunsOut()
    {
        var user = NewPlayer(Unique("ada"));
        var match = ServerMatch(user, ServerUser(Unique("bot")), secondLayout: Layout(2, 6));
        // A round of 8 that started 5 earlier leaves about 3 for the activated computer opponent
        // to place a card.
        match.roundLength = 8;
        match.roundStart = DateTime.UtcNow.AddSeconds(-5);
        var gm = Play(user, match, (TYPE.ROCK, 0));
        Scenes.Field<AIOpponent>(gm, "AI").Activate(true);
        RunUntil(() => gm.opponent.hasPlaced, 10, "computer move");
        Assert.True(gm.remainingTime > 0);
        Assert.Equal(TYPE.NONE, gm.opponent.move.type);
        // The computer's move is expected to keep type NONE and to use one of its own occupied
        // cells, 2 or 6.
        Assert.Contains(gm.opponent.move.position, new[] { 2, 6 });
    }

    /// <summary>The match as the client parses it from the server's JSON.</summary>
    static global::MatchData AsSent(Match match) => global::MatchData.FromDictionary(ServerManager.deepParse(
        Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(Newtonsoft.Json.JsonConvert.SerializeObject(GameServer.MatchData(match)))));

    [Fact]
    public void RoundsAndMatchDataAreDecidedFromThePlayersSide()
    {
        // DecideRound takes the player's type first; NONE loses to ROCK and ROCK beats NONE.
        Assert.Equal(DECISION.WIN, DecideRound(TYPE.ROCK, TYPE.SCISSORS));
        Assert.Equal(DECISION.LOSE, DecideRound(TYPE.SCISSORS, TYPE.ROCK));
        Assert.Equal(DECISION.WIN, DecideRound(TYPE.PAPER, TYPE.ROCK));
        Assert.Equal(DECISION.LOSE, DecideRound(TYPE.PAPER, TYPE.SCISSORS));
        Assert.Equal(DECISION.DRAW, DecideRound(TYPE.PAPER, TYPE.PAPER));
        Assert.Equal(DECISION.LOSE, DecideRound(TYPE.NONE, TYPE.ROCK));
        Assert.Equal(DECISION.WIN, DecideRound(TYPE.ROCK, TYPE.NONE));

        // As the second listed player the client takes role 2, so stars and layouts are read from
        // the other index: 4 stars for the player, 2 for the opponent, and the opponent's layout
        // is Layout(0) with only the first cell true.
        Static.username = "second";
        var match = new Match { id = "m1", status = "active", type = "long", players = new[] { "first", "second" }, layouts = new[] { Layout(0), Layout(2, 7) }, stars = new[] { 2, 4 } };
        // Without any moves there is no last result yet.
        Assert.Equal(DECISION.NONE, AsSent(match).GetLastResult());
        match.moves.Add(new Dictionary<string, object>
        {
            ["round"] = 1, ["result"] = "2", ["player1_card"] = 5, ["player1_type"] = "SCISSOR", ["player1_position"] = 0,
            ["player2_card"] = 9, ["player2_type"] = "ROCK", ["player2_position"] = 7,
        });
        // The opponent's last move comes from the player1 fields, card 5, SCISSOR read as
        // SCISSORS, cell 0, and result "2" counts as a win for this client.
        var data = AsSent(match);
        Assert.Equal(2, data.clientRole);
        Assert.Equal("first", data.GetOpponentName());
        Assert.Equal(4, data.getStars(SIDE.PLAYER));
        Assert.Equal(2, data.getStars(SIDE.OPPONENT));
        Assert.Equal(MATCH_STATUS.ACTIVE, data.status);
        Assert.Equal(MATCH_TYPE.LONG, data.type);
        Assert.Equal(new[] { true, false, false, false, false, false, false, false, false }, data.OpponentCardLayout);
        Assert.Equal((5, TYPE.SCISSORS, 0), (data.OpponentsLastMove().id, data.OpponentsLastMove().type, data.OpponentsLastMove().position));
        Assert.Equal(DECISION.WIN, data.GetLastResult());
        Assert.True(data.BothJoined);
    }
}
