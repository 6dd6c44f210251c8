// Small working replacement of BestHTTP's SocketIO client: one WebSocket to the server, events sent
// and received as JSON arrays [event, args...]; received events are dispatched on the player loop
// with objects as Dictionary<string, object>, arrays as List<object> and integers as long.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.SocketIO.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BestHTTP.SocketIO.Events
{
    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
}

namespace BestHTTP.SocketIO
{
    public class Packet
    {
        readonly string payload;
        internal Packet(string payload) { this.payload = payload; }
        public override string ToString() => payload;
    }

    public class SocketManager
    {
        readonly ClientWebSocket webSocket = new ClientWebSocket();
        readonly CancellationTokenSource closing = new CancellationTokenSource();
        Task sending;
        public Socket Socket { get; }

        /// <summary>Connects at once to the uri (http or ws) and keeps reading until closed.</summary>
        public SocketManager(Uri uri)
        {
            Socket = new Socket(this);
            var ws = new UriBuilder(uri) { Scheme = uri.Scheme == "https" ? "wss" : uri.Scheme == "http" ? "ws" : uri.Scheme }.Uri;
            sending = webSocket.ConnectAsync(ws, closing.Token);
            sending.ContinueWith(_ => Receive(), TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        internal void Send(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            sending = sending.ContinueWith(t => t.IsCompletedSuccessfully
                ? webSocket.SendAsync(bytes, WebSocketMessageType.Text, true, closing.Token)
                : t).Unwrap();
        }

        async Task Receive()
        {
            var buffer = new byte[1 << 16];
            var message = new List<byte>();
            try
            {
                while (webSocket.State == WebSocketState.Open)
                {
                    var result = await webSocket.ReceiveAsync(buffer, closing.Token);
                    if (result.MessageType == WebSocketMessageType.Close) break;
                    message.AddRange(buffer.Take(result.Count));
                    if (!result.EndOfMessage) continue;
                    var text = Encoding.UTF8.GetString(message.ToArray());
                    message.Clear();
                    var array = JsonConvert.DeserializeObject<JArray>(text, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                    var args = array.Skip(1).Select(Plain).ToArray();
                    UnityEngine.Engine.Post(() => Socket.Dispatch((string)array[0], new Packet(text), args));
                }
            }
            catch (Exception e) when (e is OperationCanceledException || e is WebSocketException) { }
        }

        static object Plain(JToken token)
        {
            switch (token)
            {
                case JObject o: return o.Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
                case JArray a: return a.Select(Plain).ToList();
                // Integers arrive as long here, while BestHTTP's default JSON decoder gives every
                // number as a double.
                case JValue v: return v.Value;
                default: return null;
            }
        }

        public void Close()
        {
            closing.Cancel();
            webSocket.Abort();
        }
    }

    public class Socket
    {
        readonly SocketManager manager;
        readonly Dictionary<string, List<SocketIOCallback>> handlers = new Dictionary<string, List<SocketIOCallback>>();
        internal Socket(SocketManager manager) { this.manager = manager; }

        /// <summary>
        /// Handlers may be added for connect, disconnect or error, but this stub only ever
        /// dispatches events the server sends, unlike BestHTTP, which raises those events itself.
        /// </summary>
        public void On(string eventName, SocketIOCallback callback)
        {
            if (!handlers.TryGetValue(eventName, out var list)) handlers[eventName] = list = new List<SocketIOCallback>();
            list.Add(callback);
        }

        public Socket Emit(string eventName, params object[] args)
        {
            manager.Send(JsonConvert.SerializeObject(new object[] { eventName }.Concat(args)));
            return this;
        }

        internal void Dispatch(string eventName, Packet packet, object[] args)
        {
            if (!handlers.TryGetValue(eventName, out var list)) return;
            foreach (var callback in list.ToList())
            {
                try { callback(this, packet, args); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); }
            }
        }
    }
}
