using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using static RSBE;

/// <summary>
/// One match as the server describes it. The dictionary keys read in FromDictionary are the
/// server's match fields; player numbers are 1 and 2, and winner is "" until the match is decided
/// ("1", "2", or "3" for a draw).
/// </summary>
public class MatchData {
    public static readonly MatchData nullMatch = new MatchData();

    public string id { get; private set; } = "";
    public MATCH_STATUS status { get; set; } = MATCH_STATUS.NONE;
    public MATCH_TYPE type { get; private set; }
    public List<MATCH_RULE> rules { get; private set; } = new List<MATCH_RULE>() { MATCH_RULE.WINER_TAKES_ALL };
    public int rounds { get; private set; }
    public int roundLength { get; private set; }
    public DateTime startDate { get; private set; } = DateTime.MinValue;
    public int currentRound { get; private set; }
    public string winner { get; private set; } = "";
    public string json_string;

    string[] players = { "", "" };
    string[] layouts = { "", "" };
    int[] stars = { 0, 0 };
    DateTime roundStart = DateTime.MinValue;
    List<Dictionary<string, object>> moves = new List<Dictionary<string, object>>();

    public static MatchData FromDictionary(Dictionary<string, object> data) {
        var match = new MatchData();
        match.id = Text(data, "gameid");
        match.status = StringToStatus(Text(data, "status"));
        match.type = Text(data, "match_type") == "long" ? MATCH_TYPE.LONG : MATCH_TYPE.SHORT;
        match.rounds = Number(data, "rounds");
        match.roundLength = Number(data, "round_length");
        match.currentRound = Number(data, "current_round");
        match.winner = Text(data, "winner");
        match.startDate = Date(Text(data, "start_date"));
        match.roundStart = Date(Text(data, "round_start"));
        for (int ix = 0; ix < 2; ix++) {
            match.players[ix] = Text(data, $"player{ix + 1}");
            match.layouts[ix] = Text(data, $"player{ix + 1}_cards");
            match.stars[ix] = Number(data, $"player{ix + 1}_stars");
        }
        if (data.TryGetValue("moves", out var moveList) && moveList is List<object> list) {
            foreach (var move in list) {
                match.moves.Add((Dictionary<string, object>)move);
            }
        }
        return match;
    }

    static string Text(Dictionary<string, object> data, string key) {
        return data.TryGetValue(key, out var value) && value != null ? value.ToString() : "";
    }

    static int Number(Dictionary<string, object> data, string key) {
        return data.TryGetValue(key, out var value) && value != null ? Convert.ToInt32(value) : 0;
    }

    static DateTime Date(string text) {
        return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var date)
            ? date : DateTime.MinValue;
    }

    /// <summary>1 when the local player is the match's first player, else 2.</summary>
    public int clientRole => players[0] == Static.username ? 1 : 2;
    int opponentRole => clientRole == 1 ? 2 : 1;

    public bool BothJoined => layouts[0] != "" && layouts[1] != "";

    public string GetOpponentName() {
        return players[opponentRole - 1];
    }

    public int getStars(SIDE side) {
        return stars[(side == SIDE.PLAYER ? clientRole : opponentRole) - 1];
    }

    /// <summary>The opponent's occupied grid slots; all empty until the opponent has joined.</summary>
    public bool[] OpponentCardLayout {
        get {
            bool[] layout = new bool[cardGridSize];
            string text = layouts[opponentRole - 1];
            if (text != "") {
                bool[] parsed = Newtonsoft.Json.JsonConvert.DeserializeObject<bool[]>(text);
                Array.Copy(parsed, layout, Math.Min(parsed.Length, cardGridSize));
            }
            return layout;
        }
    }

    /// <summary>When the current round began: the last round's moves, else the match start.</summary>
    public DateTime LastMoveTime() {
        if (roundStart != DateTime.MinValue) return roundStart;
        return startDate != DateTime.MinValue ? startDate : DateTime.UtcNow;
    }

    CardData MoveOf(Dictionary<string, object> move, int role, string owner) {
        string side = $"player{role}_";
        var card = new CardData(Number(move, side + "card"), NameToType(Text(move, side + "type")), owner);
        card.position = Number(move, side + "position");
        return card;
    }

    /// <summary>The opponent's card in the last decided round, or NoCard before any.</summary>
    public CardData OpponentsLastMove() {
        if (moves.Count == 0) return CardData.NoCard;
        return MoveOf(moves[moves.Count - 1], opponentRole, GetOpponentName());
    }

    DECISION Decide(Dictionary<string, object> move) {
        return DecideRound(MoveOf(move, clientRole, Static.username).type, MoveOf(move, opponentRole, GetOpponentName()).type);
    }

    /// <summary>The local player's result in the last decided round, NONE before any.</summary>
    public DECISION GetLastResult() {
        if (moves.Count == 0) return DECISION.NONE;
        return Decide(moves[moves.Count - 1]);
    }

    /// <summary>Logs every decided round with the local player's result.</summary>
    public void RoundsTest() {
        foreach (var move in moves) {
            Debug.Log($"Round {Text(move, "round")}: {Decide(move)}");
        }
    }

    public override string ToString() {
        return json_string ?? $"Match {id} {status}";
    }
}
