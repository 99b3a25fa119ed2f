// Stand-in replacement for BestHTTP.SocketIO: hands on to the NuGet package SocketIOClient.
// Events arrive on background threads; they are queued and their callbacks run on the engine's
// frame loop (UnityEngine.Engine.FrameUpdate). Event arguments reach the callbacks as plain .NET
// values: string, long or double, bool, null, Dictionary<string, object>, List<object>.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using BestHTTP.SocketIO.Events;

namespace BestHTTP.SocketIO.Events
{
    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
}

namespace BestHTTP.SocketIO
{
    /// <summary>One received event: its name.</summary>
    public class Packet
    {
        public string EventName { get; private set; }

        public Packet(string eventName)
        {
            EventName = eventName;
        }
    }

    /// <summary>Connects on creation to the socket.io server at the given address.</summary>
    public class SocketManager
    {
        readonly SocketIOClient.SocketIO m_client;
        readonly ConcurrentQueue<Action> m_received = new ConcurrentQueue<Action>();
        Task m_sending;
        readonly TaskCompletionSource<bool> m_connected = new TaskCompletionSource<bool>();
        bool m_closed;

        public Socket Socket { get; private set; }

        public SocketManager(Uri uri)
        {
            // An address ending in the engine's own path (/socket.io/) names the server's root.
            if (uri.AbsolutePath.TrimEnd('/') == "/socket.io")
                uri = new Uri(uri.GetLeftPart(UriPartial.Authority));
            Socket = new Socket();
            m_client = new SocketIOClient.SocketIO(uri);
            m_client.OnAny((name, response) =>
            {
                var args = new object[response.Count];
                for (int i = 0; i < args.Length; i++)
                    args[i] = ToPlain(response.GetValue(i));
                var packet = new Packet(name);
                m_received.Enqueue(() => Socket.Dispatch(packet, args));
            });
            m_client.OnConnected += (s, e) => m_connected.TrySetResult(true);
            m_client.OnConnected += (s, e) => m_received.Enqueue(() => Socket.Dispatch(new Packet("connect")));
            m_client.OnDisconnected += (s, reason) => m_received.Enqueue(() => Socket.Dispatch(new Packet("disconnect"), reason));
            m_client.OnError += (s, error) => m_received.Enqueue(() => Socket.Dispatch(new Packet("error"), error));
            UnityEngine.Engine.FrameUpdate += OnFrame;
            // Sends wait for the connection (ConnectAsync can end before it) and leave in the order they were made.
            m_client.ConnectAsync();
            m_sending = m_connected.Task;
            Socket.Sender = (name, args) => Then(() => m_client.EmitAsync(name, args));
        }

        public void Close()
        {
            if (m_closed) return;
            m_closed = true;
            m_connected.TrySetResult(false);
            UnityEngine.Engine.FrameUpdate -= OnFrame;
            Then(async () => { await m_client.DisconnectAsync(); m_client.Dispose(); });
        }

        void Then(Func<Task> next)
        {
            lock (m_client)
                m_sending = m_sending.ContinueWith(t => next()).Unwrap();
        }

        void OnFrame()
        {
            Action dispatch;
            while (m_received.TryDequeue(out dispatch))
                dispatch();
        }

        static object ToPlain(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Array: return e.EnumerateArray().Select(ToPlain).ToList();
                case JsonValueKind.Object:
                    var dic = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject())
                        dic[p.Name] = ToPlain(p.Value);
                    return dic;
                default: return null;
            }
        }
    }

    /// <summary>The socket of the default namespace: its handlers and its sends.</summary>
    public class Socket
    {
        readonly List<KeyValuePair<string, SocketIOCallback>> m_handlers = new List<KeyValuePair<string, SocketIOCallback>>();
        readonly HashSet<SocketIOCallback> m_once = new HashSet<SocketIOCallback>();
        internal Action<string, object[]> Sender;

        public void On(string eventName, SocketIOCallback callback)
        {
            m_handlers.Add(new KeyValuePair<string, SocketIOCallback>(eventName, callback));
        }

        /// <summary>Called for the first such event only, then dropped.</summary>
        public void Once(string eventName, SocketIOCallback callback)
        {
            m_once.Add(callback);
            On(eventName, callback);
        }

        public void Emit(string eventName, params object[] args)
        {
            Sender(eventName, args ?? new object[] { null });
        }

        internal void Dispatch(Packet packet, params object[] args)
        {
            foreach (var h in m_handlers.Where(h => h.Key == packet.EventName).ToList())
            {
                if (m_once.Remove(h.Value))
                    m_handlers.Remove(h);
                h.Value(this, packet, args);
            }
        }
    }
}
