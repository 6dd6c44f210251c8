// Plain stand-in of the game's server and of the Ethereum node behind it: one ASP.NET Core program
// bound to 127.0.0.1, state in memory. REST under /app, socket events on /socket.io/ (JSON arrays
// [event, args...] over a WebSocket), the node's JSON-RPC on /eth (see EthNode.cs). Every answer
// is computed from what the clients sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
    public class User
    {
        public string username, email, passwordHash, publickey;
        /// <summary>The session tokens signed in and not logged off.</summary>
        public HashSet<string> tokens = new HashSet<string>();
        public int stars = 5, cardDebt;
        public Dictionary<string, List<int>> cards = GameServer.CardTypes.ToDictionary(t => t, t => new List<int>());
        public List<int> usedCards = new List<int>();
        public int AvailableCards => cards.Values.Sum(list => list.Count(id => !usedCards.Contains(id)));
        public string TypeOf(int card) => cards.FirstOrDefault(pair => pair.Value.Contains(card)).Key;
    }

    public class Move
    {
        public int card, position;
        public string type;
    }

    public class Match
    {
        public string id, status = "waiting", type;
        public string[] players = { "", "" }, layouts = { "", "" };
        public int[] stars = { 3, 3 };
        public int roundLength, currentRound;
        public DateTime start = DateTime.MinValue, roundStart = DateTime.MinValue;
        public string winner = "";
        public List<Dictionary<string, object>> moves = new List<Dictionary<string, object>>();
        public Move[] pending = new Move[2];
        public int RoleOf(string username) => Array.IndexOf(players, username);
    }

    public class Connection
    {
        public WebSocket socket;
        public User user;
        public string token;
        public readonly SemaphoreSlim sending = new SemaphoreSlim(1);
    }

    public static partial class GameServer
    {
        public static readonly string[] CardTypes = { "ROCK", "PAPER", "SCISSOR" };
        public const int StartingCardsPerType = 3, MatchStars = 3;
        public static readonly object Lock = new object();
        public static readonly List<User> Users = new List<User>();
        public static readonly List<Match> Matches = new List<Match>();
        public static readonly Dictionary<string, string> ResetCodes = new Dictionary<string, string>();
        public static readonly List<Dictionary<string, object>> Listings = new List<Dictionary<string, object>>();
        static readonly List<Connection> connections = new List<Connection>();
        static readonly Random random = new Random();
        static int nextCardId = 1;
        static WebApplication app;

        /// <summary>Setting GAME_SERVER_PORT, default 8080.</summary>
        public static void Main()
        {
            var url = Start(int.Parse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "8080"));
            Console.WriteLine("Server stand-in on " + url);
            app.WaitForShutdown();
        }

        /// <summary>Starts on 127.0.0.1 (port 0: a free one) and returns the base URL.</summary>
        public static string Start(int port)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port));
            app = builder.Build();
            app.UseWebSockets();
            MapRest(app);
            app.MapPost("/eth", EthNode.Handle);
            app.Map("/socket.io/", Socket);
            app.StartAsync().Wait();
            return app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        }

        static IResult Json(int status, object body) => Results.Text(JsonConvert.SerializeObject(body), "application/json", null, status);
        static User ByAddress(string address) => Users.Find(u => string.Equals(u.publickey, address, StringComparison.OrdinalIgnoreCase));
        static User ByBearer(HttpRequest r)
        {
            var token = r.Headers.Authorization.ToString().Replace("Bearer ", "");
            return Users.Find(u => u.tokens.Contains(token));
        }

        public static void GiveCards(User user, string type, int count)
        {
            for (int i = 0; i < count; i++) user.cards[type].Add(nextCardId++);
        }

        public static Dictionary<string, object> UserData(User u) => new Dictionary<string, object>
        {
            ["username"] = u.username, ["email"] = u.email, ["publickey"] = u.publickey, ["stars"] = u.stars,
            ["cardDebt"] = u.cardDebt, ["cards"] = u.cards, ["usedCards"] = u.usedCards,
        };

        static void MapRest(WebApplication app)
        {
            app.MapPost("/app/signin", async (HttpRequest r) =>
            {
                var form = await r.ReadFormAsync();
                lock (Lock)
                {
                    var user = Users.Find(u => u.email == form["email"] && u.passwordHash == form["password"]);
                    if (user == null) return Json(401, new { message = "Invalid e-mail or password" });
                    var token = Guid.NewGuid().ToString("N");
                    user.tokens.Add(token);
                    return Results.Text(token, "text/plain", null, 201);
                }
            });
            app.MapPost("/app/register/createUser", async (HttpRequest r) =>
            {
                var form = await r.ReadFormAsync();
                lock (Lock)
                {
                    if (Users.Any(u => u.email == form["email"]))
                        return Json(201, new { status = 400, response = new { message = "E-mail already registered" } });
                    var user = new User { username = form["username"], email = form["email"], passwordHash = form["password"], publickey = form["publickey"] };
                    foreach (var type in CardTypes) GiveCards(user, type, StartingCardsPerType);
                    Users.Add(user);
                    return Json(201, new { message = "Signup Successful" });
                }
            });
            app.MapGet("/app/register/{address}", (string address) =>
            {
                lock (Lock)
                {
                    var user = ByAddress(address);
                    return user == null ? Json(404, new { message = "No such user" }) : Json(200, new { stars = user.stars, cards = user.AvailableCards });
                }
            });
            app.MapPost("/app/register/{email}", (string email) =>
            {
                lock (Lock)
                {
                    if (!Users.Any(u => u.email == email)) return Json(404, new { message = "No such user" });
                    ResetCodes[email] = random.Next(100000, 1000000).ToString();
                    return Json(201, new { message = "Reset code sent" });
                }
            });
            app.MapDelete("/app/register/reset", (HttpRequest r) =>
            {
                string email = r.Headers["email"], key = r.Headers["key"];
                lock (Lock)
                {
                    var user = Users.Find(u => u.email == email);
                    if (user == null || !ResetCodes.TryGetValue(email, out var code) || code != key)
                        return Json(400, new { message = "Invalid reset code" });
                    ResetCodes.Remove(email);
                    user.passwordHash = r.Headers["newPass"];
                    return Json(201, new { message = "Password reset" });
                }
            });
            app.MapGet("/app/bidding/getallItems", () => { lock (Lock) return Json(200, Listings); });
            app.MapPost("/app/replenish", (HttpRequest r) =>
            {
                lock (Lock)
                {
                    var user = ByBearer(r);
                    if (user == null) return Json(401, new { message = "Not signed in" });
                    if (user.AvailableCards > 0) return Results.Text("Cards not needed", "text/plain", null, 201);
                    foreach (var type in CardTypes) GiveCards(user, type, StartingCardsPerType);
                    return Results.Text("Cards replenished successfully", "text/plain", null, 201);
                }
            });
            app.MapPost("/app/update-card-debt", async (HttpRequest r) =>
            {
                var form = await r.ReadFormAsync();
                lock (Lock)
                {
                    var user = ByBearer(r);
                    if (user == null) return Json(401, new { message = "Not signed in" });
                    user.cardDebt = int.Parse(form["count"]);
                    return Json(201, new { message = "Card debt updated", cardDebt = user.cardDebt });
                }
            });
            app.MapGet("/app/{address}", (string address) =>
            {
                lock (Lock)
                {
                    var user = ByAddress(address);
                    return user == null ? Json(404, new { message = "No such user" }) : Json(200, UserData(user));
                }
            });
        }

        static async Task Socket(HttpContext context)
        {
            if (!context.WebSockets.IsWebSocketRequest) { context.Response.StatusCode = 400; return; }
            var connection = new Connection { socket = await context.WebSockets.AcceptWebSocketAsync() };
            lock (Lock) connections.Add(connection);
            var buffer = new byte[1 << 16];
            var message = new List<byte>();
            try
            {
                while (connection.socket.State == WebSocketState.Open)
                {
                    var result = await connection.socket.ReceiveAsync(buffer, CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close) break;
                    message.AddRange(buffer.Take(result.Count));
                    if (!result.EndOfMessage) continue;
                    var array = JArray.Parse(Encoding.UTF8.GetString(message.ToArray()));
                    message.Clear();
                    lock (Lock) OnEvent(connection, (string)array[0], array.Skip(1).ToArray());
                }
            }
            catch (WebSocketException) { }
            lock (Lock) connections.Remove(connection);
        }

        static void Send(Connection c, string eventName, object arg)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new[] { eventName, arg }));
            Task.Run(async () =>
            {
                await c.sending.WaitAsync();
                try { await c.socket.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None); }
                catch (Exception) { }
                finally { c.sending.Release(); }
            });
        }

        static void SendToPlayers(Match m, string eventName, object arg)
        {
            foreach (var c in connections.Where(c => c.user != null && m.players.Contains(c.user.username))) Send(c, eventName, arg);
        }
    }
}
