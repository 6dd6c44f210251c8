using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.SocketIO;
using ServerStandIn;

/// <summary>The other player: a signed-in user on its own socket, as a test plays it.</summary>
public class Opponent
{
    public readonly User user;
    readonly string token = Guid.NewGuid().ToString("N");
    readonly SocketManager manager;
    public readonly List<(string name, Dictionary<string, object> data)> received = new List<(string, Dictionary<string, object>)>();

    public Opponent(string name)
    {
        user = GameFixture.ServerUser(name);
        lock (GameServer.Lock) user.tokens.Add(token);
        manager = new SocketManager(new Uri(Static.serverUrl + "/socket.io/"));
        foreach (var e in new[] { "Connection", "new_match_response", "start_match_response", "enter_match_response", "move_response", "round_results", "roundDetails_response" })
            manager.Socket.On(e, (socket, packet, args) => received.Add((e, args.FirstOrDefault() as Dictionary<string, object>)));
        manager.Socket.Emit("handler", token);
        GameFixture.RunUntil(() => Got("Connection") != null, 5, "opponent connection");
    }

    public Dictionary<string, object> Got(string name) => received.LastOrDefault(r => r.name == name).data;

    public void Emit(string name, string gameid = null, params (string key, object value)[] fields)
    {
        var data = new Dictionary<string, object> { ["jwt_token"] = token, ["username"] = user.username, ["publickey"] = user.publickey, ["match_type"] = "short" };
        if (gameid != null) data["gameid"] = gameid;
        foreach (var (key, value) in fields) data[key] = value;
        manager.Socket.Emit(name, data);
    }

    public void Close() => manager.Close();
}
