/*
 * Runs the client's link to the game server. A Socket.IO socket carries login confirmation, match
 * lifecycle and in-round events, and UnityWebRequest REST calls handle user data, replenishing,
 * card debt, password recovery and sign-in. ConfirmSessionToken registers the socket handlers and
 * then sends the session token; the Connection reply loads the player, asks for the server time
 * offset and starts a replenish request. Match lookups go through GetMatchData, which emits
 * fetch_match_details and waits on the shared waitingForMatchesUpdate flag until the match_details
 * handler rebuilds Static.MatchHistory, then searches that list. Joining a match ends in
 * EmitToJoinMatch, and the start and enter responses reach CheckToEnterMatch, which begins
 * gameplay or waits for the opponent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using Roshambo.Blockchain;
using Roshambo.Scripts.Gameplay;
using Newtonsoft.Json;
using Roshambo;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace Roshambo.Networking
{
    public partial class ServerManager
    {
        /// <summary>
        /// Every handler registration and every emit in this class goes through this one static
        /// socket.
        /// </summary>
        public static Socket socket;
        public static GameMenuController gameMenuController;
        /// <summary>
        /// Set true when fetch_match_details is sent and cleared only by the match_details handler.
        /// GetMatchData and UpdateMatchHistory poll it every frame, so they stay suspended until
        /// that reply arrives.
        /// </summary>
        public static bool waitingForMatchesUpdate = false;
        /// <summary>
        /// Limits the GameMenu scene load to the first Connection event after login. LogOut clears
        /// it, so the next login loads the menu again.
        /// </summary>
        private static bool connected = false;


        /// <summary>
        /// Handlers are registered before the token is emitted, so any reply event that follows the
        /// emit already has a listener.
        /// </summary>
        public static void ConfirmSessionToken()
        {
            SetUpSocketEvents();
            Debug.Log("Logged in, submiting JWT");
            socket.Emit("handler", Static.sessionToken);
        }

        public static void SetUpSocketEvents()
        {
            Static.socketClient.SetUpSocket();

            // The server reports the public key that owns this session. If it differs from the
            // local wallet address, the client logs out and warns, and skips the menu, player load
            // and time sync.
            socket.On("Connection", delegate(Socket socket, Packet packet, object[] args)
            {
                Debug.Log("Connection: " + packet);

                var connection_data = (Dictionary<string, object>) args[0];

                string userPubKey = connection_data["publickey"] as string;

                if (Static.walletAddress != userPubKey)
                {
                    LogOut();
                    Static.modal.ShowMessage(Lang.Say("wrong_wallet_header"), Lang.Say("wrong_wallet_body"),
                        Lang.Say("OK"), () => { });
                    return;
                }
                // Later Connection events skip the scene change and only repeat the player load,
                // time request and replenish that follow.
                if (!connected)
                {
                    connected = true;
                    SceneManager.LoadScene("GameMenu");
                    
                }
                // The player is loaded before the replenish request starts, so Static.playerData
                // and the wallet address are in place when the coroutine begins.
                LoadPlayer(connection_data);
                SetServerTimeOffset();
                Static.routines.StartCoroutine(ReplenishRequest(() =>
                {
                    Debug.Log("Replenish request finished");
                }));
            });

            socket.On("Disconnect_response", delegate(Socket socket, Packet packet, object[] args)
            {
                Debug.Log("Logoff event");
            });
            
            // The history is replaced, not merged, on every reply. The raw item is kept as JSON
            // beside the parsed MatchData.
            socket.On("match_details", delegate(Socket socket, Packet packet, object[] args)
            {
                Debug.Log("Match Details: " + packet);
                
                Static.MatchHistory = new List<MatchData>();
                var data = (List<object>) args[0];
                foreach (var item in data)
                {
                    var matchData = MatchData.FromDictionary((Dictionary<string, object>)item);
                    matchData.json_string = JsonConvert.SerializeObject(item);
                    
                    // Entries that parse to the nullMatch id are left out, so lookups in the
                    // history never return the placeholder match by id.
                    if (matchData.id != MatchData.nullMatch.id)
                    {
                        Static.MatchHistory.Add(matchData);
                    }
                }

                Debug.Log("Match History total: " + Static.MatchHistory.Count);
                // Clearing the flag last releases every coroutine waiting in GetMatchData or
                // UpdateMatchHistory, and only after the history is complete.
                waitingForMatchesUpdate = false;
            });
            
            // The match in the reply is stored as nextMatch and joined straight away through
            // StartMatch(MatchData), so no second history fetch is needed; that path emits
            // start_match.
            socket.On("new_match_response", delegate(Socket s, Packet packet, object[] args) 
            {
                Debug.Log(String.Format("New Match Response {0} ", packet));
                MatchData match = MatchData.FromDictionary((Dictionary<string, object>)args[0]);
                StartMatch(Static.nextMatch = match);
            });
            
            // Both the start and the enter responses carry gameid and username, and both go
            // through the same join check.
            socket.On("start_match_response", delegate(Socket socket, Packet packet, object[] args)
            {
                Debug.Log("Start Match " + packet); 

                CheckToEnterMatch((Dictionary<string, object>) args[0]);
            });

            socket.On("enter_match_response", delegate(Socket socket, Packet packet, object[] args)
            {
                Debug.Log("Enter Match " + packet);
                var match_data = (Dictionary<string, object>) args[0];
                
                CheckToEnterMatch(match_data);
            });

            socket.On("leave_match_response", delegate(Socket socket, Packet packet, object[] args)
            {
                Debug.Log("Leave game" + packet);
            });


            socket.On("End_Game_response", delegate(Socket socket, Packet packet, object[] args)
            {
                Debug.Log(packet.ToString());
                // A match quit from the match list has no gameplay open to abort.
                if (Static.gameplay) Static.gameplay.Abort();
            });

            socket.On("server_time_response", delegate(Socket socket, Packet packet, object[] args)
            {
                Debug.Log(packet.ToString());

                var data = (Dictionary<string, object>) args[0]; 

                // The offset is local UTC minus the server's reported UTC time. If the local clock
                // reads 10 s ahead of the server, the offset is +10 s, and ServerTime subtracts it
                // to give the server clock.
                Static.serverTimeOffset = DateTime.UtcNow - DateTime.Parse(data["date"] as string, null, System.Globalization.DateTimeStyles.AdjustToUniversal);
                
                Debug.Log(String.Format("Server time offset{0}", Static.serverTimeOffset));

            });

            socket.On("roundDetails_response", delegate(Socket socket, Packet packet, object[] args) 
            {
                Debug.Log(packet.ToString());

                // Round data that arrives outside the Gameplay scene is dropped with a warning.
                if (!GameplayManager.instance)
                {
                    Debug.LogWarning("Round Details missed, gameplay not active");
                    return;
                }
                
                var roundResponse = (Dictionary<string, object>) args[0]; 

                // Each player's flag is checked on its own, so one reply can report one move, both
                // moves or none.
                if ((bool)roundResponse["player1played"]            )
                {
                    Debug.Log("Player 1 has moved - pos " + roundResponse["P1_position"]);
                    try
                    {
                        int pos = Convert.ToInt32(roundResponse["P1_position"]);
                        // The server numbers players 1 and 2. Player 1's position becomes the
                        // local PLAYER move only when the local player's number is 1; otherwise it
                        // is the OPPONENT's.
                        GameplayManager.instance.setCurrentMove(GameplayManager.instance.player.data.number == 1 ? RSBE.SIDE.PLAYER : RSBE.SIDE.OPPONENT, pos);
                    }
                    catch
                    {
                        // A position that cannot be converted to an int is logged and skipped
                        // instead of ending the handler, so player 2's data is still read.
                        Debug.LogError("Player 1 - invalid position data - needs to be integer");
                    } 
                    
                }
                if ((bool)roundResponse["player2played"])
                {
                    Debug.Log("Player 2 has moved - pos " + roundResponse["P2_position"]);
                    try
                    {
                        int pos = Convert.ToInt32(roundResponse["P2_position"]);
                        GameplayManager.instance.setCurrentMove(GameplayManager.instance.player.data.number == 2 ? RSBE.SIDE.PLAYER : RSBE.SIDE.OPPONENT, pos);
                    }
                    catch
                    {
                        Debug.LogError("Player 2 - invalid position data - needs to be integer");
                    } 
                    
                }
            });
            
            socket.On("move_response", Static.callback(delegate(Socket socket, Packet packet, object[] args)
            {

                Debug.Log("Move response " + packet + "\ntime " + Time.time);
                GameplayManager gameplay = GameplayManager.instance;
                
                if (!gameplay)
                {
                    Debug.LogWarning("Move response missed, gameplay not active");
                    return;
                }

                // For an already-made move the server sends a plain string instead of a
                // dictionary. That case is caught before args[0] is cast, which would otherwise
                // throw.
                var dataString = args[0] as String;
                if (dataString == "You already made your move")
                {
                    Debug.LogWarning(Static.username + " has already moved this round ");
                    return;
                }   
                
                var data = (Dictionary<string, object>) args[0];

                var moveOwner = data["username"] as string;
                
                // The two owner checks are independent: an opponent move is shown as made, and the
                // local user's move confirms the card at that position. A move by any other name
                // only triggers the update below.
                if (moveOwner == gameplay.opponent.data.username)
                {
                    gameplay.onMoveMade(RSBE.SIDE.OPPONENT,Convert.ToInt32(data["card_position"]));
                }

                if (moveOwner == Static.username)
                {
                    gameplay.ConfirmMoveAssignBurn(Convert.ToInt32(data["card_position"]));
                }
                // Every dictionary reply, whoever made the move, ends with a match state refresh.
                gameplay.GetMatchUpdate();
            }));

            socket.On("round_results", delegate(Socket socket, Packet packet, object[] args)
            {
                Debug.Log(packet.ToString());
                // Round results only end the round while a GameplayManager exists; otherwise they
                // are logged and ignored.
                if (GameplayManager.instance)
                {
                    GameplayManager.instance.EndRound();
                }
                else
                {
                    Debug.LogWarning("round result missed, gameplay not active");
                }
            });
        }

        /// <summary>
        /// Fresh match data is fetched first, so BothJoined reflects the server's current view
        /// rather than the state carried by the event.
        /// </summary>
        private static void CheckToEnterMatch(Dictionary<string, object> data)
        {
            Static.routines.StartCoroutine(GetMatchData(data["gameid"] as string, match =>
            {
                // The event concerns the local user's own join. If the opponent is already in,
                // gameplay starts; if not, a waiting modal stays up while WaitForOpponentTimeout
                // polls.
                if (data["username"] as string == Static.username)
                {
                    if (match.BothJoined)
                    {
                        Static.modal.EndBlockchainProcess();
                        BeginGameplay();

                    }
                    else
                    {
                        Static.modal.ShowBlockchainProcess(Lang.Say("waiting_for_opponent"));
                        Static.routines.StartCoroutine(WaitForOpponentTimeout());
                    }
                }
                else
                {
                    // The event reports the opponent's join. Gameplay starts if none is open; an
                    // open one only loads the opponent, so the scene is not reloaded.
                    if (Static.gameplay == null)
                    {
                        Static.modal.EndBlockchainProcess();
                        BeginGameplay();
                    }
                    else
                    {
                        Static.gameplay.LoadOpponent();
                    }
                }
            }));
        }
        
        /// <summary>
        /// Starts the star transfer and shows a progress modal, then polls the shared
        /// TransferResult every frame until it leaves NONE and PENDING.
        /// </summary>
        public static IEnumerator sendStarsForNewMatch(int count, Action<bool> callback)
        {
            var result = new TransferResult();
            Static.routines.StartCoroutine(TransferStars.Instance.StarTransaction(result, count));
            Static.modal.ShowBlockchainProcess(Lang.Say("star_transfer_message"));
            while (result.value == TRANSFER_RESULT.NONE || result.value == TRANSFER_RESULT.PENDING)
            {
                yield return null;
            }

            Static.modal.EndBlockchainProcess();
            
            Debug.Log("RESULT " + result.value);

            // SUCCESS calls back true and FAILURE shows an error and calls back false. Any other
            // final value closes the modal without calling the callback.
            if (result.value == TRANSFER_RESULT.SUCCESS)
            {
                callback(true);
            }
            if (result.value == TRANSFER_RESULT.FAILURE)
            {
                Static.modal.ShowMessage(Lang.Say("star_transfer_fail_header"), Lang.Say("star_transfer_fail_body"));
                callback(false);
            }
        }

        /// <summary>
        /// Polls the server for nextMatch every 0.5 s for up to 8 s, which is 16 rounds. The time
        /// counts the requested waits, not the time actually spent.
        /// </summary>
        public static IEnumerator WaitForOpponentTimeout()
        {
            float refreshDataRate = 0.5f;
            float waitForOpponentTimeLimit = 8f;
            float wait = 0f;
            while (wait < waitForOpponentTimeLimit)
            {
                // Each round reads the result of the previous round's fetch, because GetMatchData
                // runs as its own coroutine and fills nextMatch only when its reply arrives.
                if (Static.nextMatch.BothJoined)
                {
                    Static.modal.EndBlockchainProcess(); 
                    yield break;
                }
                
                Static.routines.StartCoroutine(GetMatchData(Static.nextMatch.id, matchData =>
                {
                    Debug.Log(String.Format("Match Retrieved: {0}", matchData));
                    Static.nextMatch = matchData;
                    
                }));
                
                yield return new WaitForSeconds(refreshDataRate);
                wait += refreshDataRate;
            }

            Static.modal.EndBlockchainProcess();
            // If the opponent still has not joined, a retry/cancel choice is shown and the
            // coroutine stays suspended until opt.choice becomes non-zero.
            if (!Static.nextMatch.BothJoined)
            {

                Option opt = new Option(Lang.Say("RETRY"), Lang.Say("CANCEL"));
                Static.modal.ShowOption(Lang.Say("no_opponent_header"), Lang.Say("no_opponent_body"), opt);
                while (opt.choice == 0)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Uses the card selection stored for this match id if there is one, otherwise the player's
        /// next selection, and sends it with enter_match.
        /// </summary>
        public static void EnterMatch(string matchid)
        {
            Static.routines.StartCoroutine(GetMatchData(matchid, match =>
            {
                Static.nextMatch = match;
                Debug.Log("Get Match Data on EnterMatch: " + match);
                Static.modal.EndBlockchainProcess();
                var cardSelectionsByMatchID = Static.playerData.CardSelectionsByMatchID;
                CardSelection cardSelection = cardSelectionsByMatchID.ContainsKey(matchid)
                    ? cardSelectionsByMatchID[matchid]
                    : Static.playerData.nextCardSelection;
                EmitEnterMatch(match, cardSelection);
            }));
        }

        /// <summary>
        /// Looks up the match by id first, then continues as the MatchData overload.
        /// </summary>
        public static void StartMatch(string matchid)
        {
            Static.routines.StartCoroutine(GetMatchData(matchid, match =>
            {
                StartMatch(match);
            }));
        }

        /// <summary>
        /// Same selection rule as EnterMatch, but emits start_match; it skips the fetch because the
        /// caller already has the match.
        /// </summary>
        public static void StartMatch(MatchData match)
        {
            Static.nextMatch = match;
            Debug.Log("Get Match Data on StartMatch: " + match);
            Static.modal.EndBlockchainProcess();
            var cardSelectionsByMatchID = Static.playerData.CardSelectionsByMatchID;
            CardSelection cardSelection = cardSelectionsByMatchID.ContainsKey(match.id)
                ? cardSelectionsByMatchID[match.id]
                : Static.playerData.nextCardSelection;
            EmitStartMatch(match, cardSelection);
        }

    /// <summary>
    /// Re-fetches nextMatch by id so the Gameplay scene opens with the latest server data as
    /// Static.currentMatch. An unknown id yields nullMatch.
    /// </summary>
    public static void BeginGameplay()
        {
            Static.routines.StartCoroutine(GetMatchData(Static.nextMatch.id, nextMatch =>
            {
                Static.currentMatch = nextMatch;
                nextMatch = null;
                SceneManager.LoadScene("Gameplay");
            }));
        }

        internal static void EmitStartMatch(MatchData match, CardSelection selection)
        {
            EmitToJoinMatch(match, selection, true);
        }
        
        internal static void EmitEnterMatch(MatchData match, CardSelection selection)
        {
            EmitToJoinMatch(match, selection, false);
        }

        /// <summary>
        /// Sends the join payload for a match. returning set to true emits start_match, which
        /// EmitStartMatch uses; false emits enter_match.
        /// </summary>
        internal static void EmitToJoinMatch(MatchData match, CardSelection selection, bool returning)
        {
                // The position flags are written by hand as a JSON-style array text, because the
                // payload is a string dictionary. For example, flags true,false,true give
                // "[true,false,true]", and an empty array gives "[]".
                var PosArrayBuilder = new StringBuilder("[");

                bool[] positions = selection.ToPositionArray();

                for (int i = 0; i < positions.Length; i++)
                {
                    
                    PosArrayBuilder.Append(positions[i] ? "true" : "false");
                
                    if (i < positions.Length - 1)
                    {
                        PosArrayBuilder.Append(",");
                    }
                    
                }
                PosArrayBuilder.Append("]");
                Debug.Log(String.Format("Pos Array {0}", PosArrayBuilder));

                
                // Every value is a string, including the position array, so the server receives
                // the array as text.
                var data = new Dictionary<string, string>
                {
                    {"jwt_token", Static.sessionToken},
                    {"match_type", RSBE.MatchTypeToString(match.type)},
                    {"username", Static.username},
                    {"gameid", match.id},
                    {"card_pos_array", PosArrayBuilder.ToString()},
                };
        
                if (returning)
                {
                    socket.Emit("start_match", data);
                }
                else
                {
                    socket.Emit("enter_match", data);
                }
        }

        public static void RefreshUserdata(Action callback)
        {
            Static.routines.StartCoroutine(refreshUserData(callback));
        }
        
        /// <summary>
        /// Only a 200 reply updates the player. Error and other status codes are just logged.
        /// </summary>
        private static IEnumerator refreshUserData(Action callback)
        {
            using var req = UnityWebRequest.Get(API.USER_DATA);
            yield return req.SendWebRequest();
            if (req.isHttpError || req.isNetworkError)
            {
                Debug.LogError("User Data REST request failed");
            }
            else if ( req.responseCode == 200 )
            {
                var r_str = req.downloadHandler.text;
                Debug.Log("User Data JSON: " + r_str);
                // The body is deserialized by Newtonsoft and passed through deepParse before
                // LoadPlayer reads it as nested dictionaries and lists.
                LoadPlayer(deepParse(JsonConvert.DeserializeObject<Dictionary<string, object>>(r_str)));
                var r = JSON.Parse(req.downloadHandler.text);
                Debug.Log("User Data Request Success : 200 => " + r.ToString());
            }
            else
            {
                Debug.Log("Response " + req.responseCode);
            }
            // The callback runs on every outcome, success or failure, so callers cannot use it to
            // tell the two apart.
            callback();
        }

        /// <summary>
        /// Asks the server to end the given game; the End_Game_response handler then aborts any
        /// open gameplay.
        /// </summary>
        internal static void EndGame(string id)
        {
            var data = new Dictionary<string, string>
            {
                {"jwt_token", Static.sessionToken},
                {"publickey", Static.walletAddress},
                {"username", Static.username},
                {"gameid", id}
            };
            
            Debug.Log("Emit End_Game gameid: " + data["gameid"] + " username: " + data["username"] + "\npubkey: " + data["publickey"]);
            socket.Emit("End_Game", data);
        }

        /// <summary>
        /// Posts the wallet address with the session token as a Bearer header. The callback runs
        /// whatever the outcome.
        /// </summary>
        public static IEnumerator ReplenishRequest(Action callback)
        {
            var form = new Dictionary<string, string>
            {
                {"publickey", Static.walletAddress}
            };
            using var req = UnityWebRequest.Post(API.REPLENSISH, form);
            req.SetRequestHeader("Authorization", "Bearer " + Static.sessionToken);
            yield return req.SendWebRequest();

            if (req.isHttpError)
            {
                Debug.LogError("Replenish REST request failed (http error)");
            }
            else if (req.isNetworkError)
            {
                Debug.LogError("Replenish REST request failed (network error)");
            }
            
            else if ( req.responseCode == 201 )
            {
                var message = req.downloadHandler.text;
                Debug.Log("Replensih Request : 201 => " + req.downloadHandler.text);
                // Only a 201 reply whose body is exactly this text shows the replenished message;
                // other 201 bodies pass silently.
                if (message == "Cards replenished successfully")
                {
                    Static.modal.ShowMessage(Lang.Say("ReplenishedHeader"), Lang.Say("ReplenishedBody"));
                }
            }
            else
            {
                Debug.Log("Replenish Response " + req.responseCode);
            }
            callback();
        }

        /// <summary>
        /// Reports the result through success exactly once: true only on a 201 reply, false on
        /// errors and on any other status.
        /// </summary>
        public static IEnumerator SettleCardDebt(int count, Action<bool> success)
        {
            var form = new Dictionary<string, string>
            {
                {"count", count.ToString()}
            };
            using var req = UnityWebRequest.Post(API.UPDATE_CARD_DEBT, form);
            req.SetRequestHeader("Authorization", "Bearer " + Static.sessionToken);
            yield return req.SendWebRequest();
            
            if (req.isHttpError || req.isNetworkError)
            {
                Debug.LogError("Settle debt failed http/network error");
                success(false);
                yield break;
            }
            
            if ( req.responseCode == 201 )
            {
                Debug.Log(String.Format("Settle card debt, count - {0} : {1}", count, req.downloadHandler.text));
                var r = JSON.Parse(req.downloadHandler.text);
                success(true);
                yield break;
            }
            else
            {
                Debug.Log(String.Format("Response {0} : {1}", req.responseCode, req.downloadHandler.text));
            }
            success(false);
        }

        public static IEnumerator PasswordForgotRequest(string email, Action callback)
        {
            var form = new Dictionary<string, string>
            {
                {"email", email}
            };
            
            // The escaped email is added to the URL and also sent in the form body.
            using var req = UnityWebRequest.Post(API.FORGOT_PASSWORD + Uri.EscapeDataString(email), form);
            yield return req.SendWebRequest();

            if (req.isHttpError || req.isNetworkError)
            {
                Debug.LogError("Password Forgot Request failed");
            }
            else if ( req.responseCode == 201 )
            {
                var r = JSON.Parse(req.downloadHandler.text);
                Debug.Log("Password Forgot Request : 201 :)");
            }
            else
            {
                Debug.Log("Password Request Response " + req.responseCode);
            }
            // The callback runs on every outcome, so the caller learns only that the request
            // finished.
            callback();
            yield return null;
        }

        /// <summary>
        /// Sends the reset as a DELETE request, with the code, new password and email carried in
        /// request headers.
        /// </summary>
        public static IEnumerator PasswordResetConfirmation(string email, string code, string newPassword, Action<bool> callback)
        {
            var form = new Dictionary<string, string>
            {
                {"key", code},
                {"newPass", newPassword},
                {"email", email}
            };
            using var req = UnityWebRequest.Delete(API.RESET_PASSWORD);
            // UnityWebRequest.Delete creates no download handler, so one is attached to let the
            // response body be read.
            req.downloadHandler = new DownloadHandlerBuffer();
            
            req.SetRequestHeader("key", code);
            req.SetRequestHeader("newPass", newPassword);
            req.SetRequestHeader("email", email);
            
            yield return req.SendWebRequest();

            if (req.isHttpError || req.isNetworkError)
            {
                Debug.LogError("Password Reset Request failed");
            }
            else if ( req.responseCode == 201 )
            {
                var r = JSON.Parse(req.downloadHandler.text);
                Debug.Log("Password Reset Request : 201");

            }
            else
            {
                Debug.Log("Response " + req.responseCode);
            }
            // Success means exactly a 201 status; errors and any other code report false.
            callback(req.responseCode == 201);
            yield return null;
        }

        /// <summary>
        /// Requests the player's match history for the short match type and marks the shared flag
        /// so that waiters block until match_details arrives.
        /// </summary>
        internal static void GetMatchDetails()
        {
            var data = new Dictionary<string, string>
            {
                {"jwt_token", Static.sessionToken},
                {"match_type", "short"},
                {"publickey", Static.walletAddress},
                {"username", Static.username}
            };
            waitingForMatchesUpdate = true;
            socket.Emit("fetch_match_details", data);
        }

        /// <summary>
        /// Refreshes Static.MatchHistory and resumes the callback only after the match_details
        /// handler clears the flag.
        /// </summary>
        public static IEnumerator UpdateMatchHistory(Action callback)
        {
            GetMatchDetails();
            while (waitingForMatchesUpdate)
            {
                yield return null;
            }
            callback();
        }


        /// <summary>
        /// Every lookup fetches the whole history again and then scans it in order for the id. An
        /// id that is not found passes MatchData.nullMatch to the callback instead of null.
        /// </summary>
        public static IEnumerator GetMatchData(String matchID, Action<MatchData> callback)
        {
            // The flag is set here as well as in GetMatchDetails, so the wait below cannot start
            // before it is raised.
            waitingForMatchesUpdate = true;
            
            GetMatchDetails();
            
            while (waitingForMatchesUpdate)
            {
                yield return null;
            }

            foreach (MatchData m in Static.MatchHistory)
            {
                if (m.id == matchID)
                {
                    Debug.Log("Retrieved Match " + m.id + " - " + m.json_string);

                    callback(m);
                    yield break;
                }
            }
            
            
            
            Debug.LogWarning(matchID + " not found at GetMatchData");
            
            callback(MatchData.nullMatch);
            
            yield return null;
        }

        /// <summary>
        /// Applies a user-data dictionary (from the Connection event or the REST refresh) to the
        /// global player. It needs the username, email, stars, cardDebt, cards and usedCards keys.
        /// </summary>
        public static void LoadPlayer(Dictionary<string, object> data)
        {
            // The existing PlayerData of the same player is reused, and only its fields and stock
            // are refreshed.
            PlayerData playerData = Static.playerData == null || Static.playerData.username != data["username"] as string ? new PlayerData(data["username"] as string) : Static.playerData;
            
            Static.username = data["username"] as string;
            Static.email = data["email"] as string;

            playerData.stars = Convert.ToInt32(data["stars"]);
            playerData.cardDebt = Convert.ToInt32(data["cardDebt"]);
            // The stock is cleared before it is rebuilt, so cards that are gone from the server
            // data drop out.
            playerData.resetStock();

            var userCards = (Dictionary<string, object>) data["cards"];
            foreach (var cardType in RSBE.CardStringTypes)
            {
                var cardPool = (List<object>)userCards[cardType];
                
                List<object> usedCards = (List<object>)data["usedCards"];

                var type = RSBE.NameToType(cardType);
                
                foreach (var item in cardPool)
                {
                    // Card ids may arrive as strings or numbers, so they are parsed from their
                    // text; a non-numeric id throws.
                    var cardIndex = int.Parse( item.ToString() );
                    // A card is in stock only if it is neither used nor in the current card
                    // selection. For example, with a pool of 3, 5 and 8, used card 5 and card 8
                    // selected, only card 3 is added.
                    if (!usedCards.Contains(item) && !CardSelection.SelectedCards.Contains(cardIndex))
                    {
                        var card = new CardData(cardIndex, type, playerData.username);
                        playerData.AddCard(card);
                    }
                }
            }
            
            Static.playerData = playerData;
            
            DebugPanel.Watch("player", playerData);
            
            // The rebuilt player is stored globally before it is saved.
            Storage.SaveUserData();
        }

        /// <summary>
        /// Turns the local UTC clock into server time with the offset from server_time_response.
        /// The offset is zero until that reply arrives, unless it was set elsewhere.
        /// </summary>
        public static DateTime ServerTime()
        {
            return DateTime.UtcNow - Static.serverTimeOffset;
        }

        public static void SetServerTimeOffset()
        {
            var data = new Dictionary<string, string>
            {
                {"jwt_token", Static.sessionToken}
            };
            
            // The offset is set later by the server_time_response handler, not by this method.
            socket.Emit("server_time", data);

        }

        /// <summary>
        /// On a 200 reply, overwrites the player's stars and card count with the server's values.
        /// Static.playerData must already exist, and the callback runs on every outcome.
        /// </summary>
        public static IEnumerator CardsAndStars(Action callback)
        {
            using var req = UnityWebRequest.Get(API.CardsAndStars());

            yield return req.SendWebRequest();
            
            if (req.isHttpError || req.isNetworkError)
            {
                Debug.LogError("Stars and Cards failed");
            }
            else if ( req.responseCode == 200 )
            {
                Debug.Log("Stars and Cards " + req.downloadHandler.text);
                var r = JSON.Parse(req.downloadHandler.text);
                Static.playerData.stars = (int) r["stars"];
                Static.playerData.cards = (int) r["cards"];
            }
            else
            {
                Debug.Log("Response " + req.responseCode);
            }
            callback();
            yield return null;
        }

        /// <summary>
        /// The email is lowercased and the password is hashed before sending. The signin request is
        /// built from a JSONObject of these values.
        /// </summary>
        public static IEnumerator automateLogin(string email, string password)
        {
            var loginData = new Dictionary<string, string>()
            {
                {"email", email.ToLower()},
                {"password", Hasher.Hash(password)}
            };

            using var req = UnityWebRequest.Post(API.SIGNIN, new JSONObject(loginData));

            yield return req.SendWebRequest();

            if (req.isHttpError || req.isNetworkError)
            {
                Debug.LogError("Web request failed at Sign-in - automateLogin");
            }
            else if (req.responseCode == 201)                       
            {
                // The 201 body is used as the raw session token and starts the socket session
                // right away.
                Static.sessionToken = req.downloadHandler.text;
                ConfirmSessionToken();
            }
            else
            {
                Debug.Log("Response " + req.responseCode);
            }
            yield return null;
        }

        /// <summary>
        /// The token is copied into the logoff payload before it is cleared, so the server still
        /// receives it. Resetting connected lets the next login load the menu again.
        /// </summary>
        public static void LogOut()
        {
            Debug.Log("Logout");
            var logoff_data = new Dictionary<string, string>
            {   
                {"jwt_token", Static.sessionToken}
            };
            
            Static.sessionToken = "";
            connected = false;
            socket.Emit("logoff", logoff_data);
        }
        
        

        public static void UpdateCardStock()
        {
        }

        public static int GetPlayerStockCount(RSBE.TYPE type)
        {
            return Static.playerData.stock[type].Count();
        }

        /// <summary>
        /// Uses Static.currentMatch, so it works only after BeginGameplay has set that.
        /// </summary>
        public static void EmitActiveRooms()
        {
            var data = new Dictionary<string, string>
            {
                {"gameid", Static.currentMatch.id}
            };
            
            socket.Emit("activerooms", data);
        }

        /// <summary>
        /// Emits leave_match for the given game; its response is only logged.
        /// </summary>
        internal static void LeaveMatch(string gameid)
        {
            var data = new Dictionary<string, string>
            {
                {"jwt_token", Static.sessionToken},
                {"publickey", Static.walletAddress},
                {"username", Static.username},
                {"gameid", gameid},
            };
            
            socket.Emit("leave_match", data);
        }
    }
}
