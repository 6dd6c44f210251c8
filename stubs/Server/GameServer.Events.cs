// Plain stand-in of the game's server: the socket events of a session and of matches, and the
// rules of a round (rock, paper and scissors; the winner takes a star from the loser; the match
// ends when a side has no stars or no cards left: winner "1", "2", or "3" for a draw).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public static partial class GameServer
    {
        /// <summary>Round length in seconds of a short and of a long match.</summary>
        public static int ShortRound = 120, LongRound = 86400;

        static void OnEvent(Connection c, string name, JToken[] args)
        {
            var data = args.FirstOrDefault() as JObject;
            if (name == "handler")
            {
                c.token = (string)args[0];
                c.user = Users.Find(u => u.tokens.Contains(c.token));
                if (c.user != null) Send(c, "Connection", UserData(c.user));
                return;
            }
            if (c.user == null) return;
            var user = c.user;
            var match = Matches.Find(m => m.id == (string)data?["gameid"]);
            switch (name)
            {
                case "server_time":
                    Send(c, "server_time_response", new { date = DateTime.UtcNow.ToString("o") });
                    break;
                case "logoff":
                    user.tokens.Remove(c.token);
                    c.user = null;
                    Send(c, "Disconnect_response", new { });
                    break;
                case "fetch_match_details":
                    Send(c, "match_details", Matches.Where(m => m.players.Contains(user.username)).Select(MatchData).ToList());
                    break;
                case "Public":
                    JoinPublic(user, (string)data["match_type"]);
                    break;
                case "start_match":
                case "enter_match":
                    if (match == null || match.RoleOf(user.username) < 0) break;
                    if (match.layouts[match.RoleOf(user.username)] == "")
                        match.layouts[match.RoleOf(user.username)] = (string)data["card_pos_array"];
                    SendToPlayers(match, name + "_response", new { gameid = match.id, username = user.username });
                    break;
                case "move":
                    if (match != null) MakeMove(c, match, user, (int)data["card_number"], (int)data["card_position"]);
                    break;
                case "roundDetails":
                    if (match == null) break;
                    Send(c, "roundDetails_response", new
                    {
                        player1played = match.pending[0] != null, P1_position = match.pending[0]?.position ?? -1,
                        player2played = match.pending[1] != null, P2_position = match.pending[1]?.position ?? -1,
                    });
                    break;
                case "End_Game":
                    if (match == null) break;
                    if (match.status != "COMPLETED") EndMatch(match, "aborted");
                    Send(c, "End_Game_response", new { gameid = match.id });
                    break;
                case "leave_match":
                    Send(c, "leave_match_response", new { gameid = match?.id });
                    break;
            }
        }

        /// <summary>Pairs the player with one waiting for the same match type, else opens a waiting match.</summary>
        static void JoinPublic(User user, string type)
        {
            var match = Matches.Find(m => m.status == "waiting" && m.type == type && m.players[1] == "" && m.players[0] != user.username);
            if (match == null)
            {
                Matches.Add(new Match { id = Guid.NewGuid().ToString("N"), type = type, players = new[] { user.username, "" }, roundLength = type == "long" ? LongRound : ShortRound });
                return;
            }
            match.players[1] = user.username;
            match.status = "active";
            match.start = match.roundStart = DateTime.UtcNow;
            match.currentRound = 1;
            SendToPlayers(match, "new_match_response", MatchData(match));
        }

        static void MakeMove(Connection c, Match match, User user, int card, int position)
        {
            int role = match.RoleOf(user.username);
            if (role < 0 || match.status != "active") return;
            if (match.pending[role] != null)
            {
                Send(c, "move_response", "You already made your move");
                return;
            }
            match.pending[role] = new Move { card = card, position = position, type = user.TypeOf(card) };
            var layout = JsonConvert.DeserializeObject<bool[]>(match.layouts[role]);
            if (position >= 0 && position < layout.Length) layout[position] = false;
            match.layouts[role] = JsonConvert.SerializeObject(layout);
            user.usedCards.Add(card);
            SendToPlayers(match, "move_response", new { username = user.username, card_position = position });
            if (match.pending.All(m => m != null))
            {
                DecideRound(match);
                SendToPlayers(match, "round_results", MatchData(match));
            }
        }

        static int Beats(string a, string b) =>
            a == b ? 0 : (a, b) is ("ROCK", "SCISSOR") or ("PAPER", "ROCK") or ("SCISSOR", "PAPER") ? 1 : -1;

        public static void DecideRound(Match match)
        {
            var (p1, p2) = (match.pending[0], match.pending[1]);
            int outcome = Beats(p1.type, p2.type);
            if (outcome != 0)
            {
                int winner = outcome > 0 ? 0 : 1;
                match.stars[winner]++;
                match.stars[1 - winner]--;
            }
            match.moves.Add(new Dictionary<string, object>
            {
                ["round"] = match.currentRound, ["result"] = outcome > 0 ? "1" : outcome < 0 ? "2" : "3",
                ["player1_card"] = p1.card, ["player1_type"] = p1.type, ["player1_position"] = p1.position,
                ["player2_card"] = p2.card, ["player2_type"] = p2.type, ["player2_position"] = p2.position,
            });
            match.pending = new Move[2];
            match.currentRound++;
            match.roundStart = DateTime.UtcNow;
            bool cardsLeft = match.layouts.All(l => JsonConvert.DeserializeObject<bool[]>(l).Contains(true));
            if (match.stars.Contains(0) || !cardsLeft) EndMatch(match, "COMPLETED");
        }

        /// <summary>A completed match's winner is decided by stars; each player gets the match's stars back.</summary>
        static void EndMatch(Match match, string status)
        {
            match.status = status;
            if (status == "COMPLETED") match.winner = match.stars[0] > match.stars[1] ? "1" : match.stars[1] > match.stars[0] ? "2" : "3";
            for (int i = 0; i < 2; i++)
            {
                var player = Users.Find(u => u.username == match.players[i]);
                if (player != null) player.stars += match.stars[i];
            }
        }

        public static Dictionary<string, object> MatchData(Match m) => new Dictionary<string, object>
        {
            ["gameid"] = m.id, ["status"] = m.status, ["match_type"] = m.type,
            ["player1"] = m.players[0], ["player2"] = m.players[1],
            ["player1_cards"] = m.layouts[0], ["player2_cards"] = m.layouts[1],
            ["player1_stars"] = m.stars[0], ["player2_stars"] = m.stars[1],
            ["rounds"] = m.moves.Count, ["round_length"] = m.roundLength, ["current_round"] = m.currentRound,
            ["start_date"] = m.start == DateTime.MinValue ? "" : m.start.ToString("o"),
            ["round_start"] = m.roundStart == DateTime.MinValue ? "" : m.roundStart.ToString("o"),
            ["winner"] = m.winner, ["moves"] = m.moves,
        };
    }
}
