// Stand-in for the SignalR server's hub dispatcher: the SignalR 2 protocol over long polling, served on the host's HttpListener.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Microsoft.AspNet.SignalR.Hosting
{
    /// <summary>
    /// Unlike the SignalR 2 server, which also serves WebSockets, server-sent events and forever
    /// frame, this stub serves only the longPolling transport: connect, reconnect and poll throw on
    /// any other transport, and negotiate sets TryWebSockets to false.
    /// </summary>
    public class SignalRServer
    {
        private const string Prefix = "/signalr";
        /// <summary>
        /// A long poll is answered after at most 20 seconds here, while the SignalR 2 server's
        /// default ConnectionTimeout is 110 seconds.
        /// </summary>
        private static readonly TimeSpan PollTimeout = TimeSpan.FromSeconds(20);
        private static readonly TimeSpan DisconnectTimeout = TimeSpan.FromSeconds(30);
        // One sweep for all servers: a connection that has not polled for DisconnectTimeout is dropped.
        private static readonly Timer Sweeper = new Timer(_ => Sweep(), null, 2000, 2000);

        private readonly Func<Type, Hub> _hubActivator;
        private readonly Dictionary<string, Type> _hubs = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public SignalRServer(Func<Type, Hub> hubActivator, params Type[] hubTypes)
        {
            _hubActivator = hubActivator;
            foreach (Type type in hubTypes)
                _hubs[Hub.NameOf(type)] = type;
        }

        private static ConnectionManager Manager { get { return GlobalHost.ConnectionManager; } }

        public bool CanHandle(string absolutePath)
        {
            return absolutePath != null && absolutePath.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase)
                && (absolutePath.Length == Prefix.Length || absolutePath[Prefix.Length] == '/');
        }

        public async Task ProcessRequestAsync(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string action = request.Url.AbsolutePath.Substring(Prefix.Length).Trim('/').ToLowerInvariant();
            try
            {
                JObject response;
                switch (action)
                {
                    case "negotiate": response = Negotiate(request); break;
                    case "ping": response = new JObject { ["Response"] = "pong" }; break;
                    case "connect": response = await Connect(request, reconnect: false); break;
                    case "reconnect": response = await Connect(request, reconnect: true); break;
                    case "start": response = new JObject { ["Response"] = "started" }; break;
                    case "poll": response = await Poll(request); break;
                    case "send": response = await Send(request); break;
                    case "abort": await Abort(request); response = new JObject(); break;
                    default: await Write(context.Response, 404, "Unknown SignalR request: " + action); return;
                }
                await Write(context.Response, 200, response.ToString(Newtonsoft.Json.Formatting.None));
            }
            catch (Exception ex)
            {
                try { await Write(context.Response, 500, ex.Message); } catch (Exception) { }
            }
        }

        private JObject Negotiate(HttpListenerRequest request)
        {
            HubNames(request);
            string connectionId = Guid.NewGuid().ToString();
            // The SignalR 2 server sends keep-alives by default and reports their timeout in
            // negotiate; this stub sends none, so KeepAliveTimeout is null.
            return new JObject
            {
                ["Url"] = Prefix,
                ["ConnectionToken"] = connectionId,
                ["ConnectionId"] = connectionId,
                ["KeepAliveTimeout"] = null,
                ["DisconnectTimeout"] = DisconnectTimeout.TotalSeconds,
                ["ConnectionTimeout"] = PollTimeout.TotalSeconds,
                ["TryWebSockets"] = false,
                ["ProtocolVersion"] = request.QueryString["clientProtocol"] ?? "2.1",
                ["TransportConnectTimeout"] = 5.0,
                ["LongPollDelay"] = 0.0
            };
        }

        /// <summary>
        /// Registers the connection and raises OnConnected (or OnReconnected) on each hub it named.
        /// </summary>
        private async Task<JObject> Connect(HttpListenerRequest request, bool reconnect)
        {
            RequireLongPolling(request);
            string id = Token(request);
            SignalRConnection connection;
            if (!Manager.Connections.TryGetValue(id, out connection))
            {
                connection = new SignalRConnection(id, HubNames(request).Select(t => Hub.NameOf(t)).ToArray()) { Server = this };
                Manager.Connections[id] = connection;
                await RaiseAsync(connection, hub => reconnect ? hub.OnReconnected() : hub.OnConnected());
            }
            else if (reconnect)
            {
                await RaiseAsync(connection, hub => hub.OnReconnected());
            }
            if (reconnect)
                return await connection.PollAsync(PollTimeout);
            connection.Touch();
            return new JObject { ["C"] = connection.Cursor, ["S"] = 1, ["M"] = new JArray() };
        }

        private async Task<JObject> Poll(HttpListenerRequest request)
        {
            RequireLongPolling(request);
            SignalRConnection connection;
            if (!Manager.Connections.TryGetValue(Token(request), out connection))
                return new JObject { ["T"] = 1, ["M"] = new JArray() }; // dropped: the client reconnects
            return await connection.PollAsync(PollTimeout);
        }

        /// <summary>
        /// The hubs here have no client-callable methods: an invocation is acknowledged with its id.
        /// </summary>
        private static async Task<JObject> Send(HttpListenerRequest request)
        {
            // SignalR invokes the named hub method and returns its result with the invocation id;
            // this stub calls no hub method and answers with the id alone, or with an empty object
            // when the body has none.
            string data = (await ReadForm(request)).TryGetValue("data", out string value) ? value : null;
            JToken id = data == null ? null : JObject.Parse(data)["I"];
            return id == null ? new JObject() : new JObject { ["I"] = id };
        }

        private async Task Abort(HttpListenerRequest request)
        {
            SignalRConnection connection;
            if (Manager.Connections.TryRemove(Token(request), out connection))
            {
                // The client's stop returns once its pending poll is answered, so the hubs hear of
                // the disconnect before Close answers it.
                await RaiseAsync(connection, hub => hub.OnDisconnected(true));
                connection.Close();
            }
        }

        private static void Sweep()
        {
            foreach (SignalRConnection connection in Manager.Connections.Values.Where(c => c.IsIdleFor(DisconnectTimeout)).ToList())
            {
                SignalRConnection removed;
                if (!Manager.Connections.TryRemove(connection.Id, out removed))
                    continue;
                removed.Close();
                try { removed.Server?.RaiseAsync(removed, hub => hub.OnDisconnected(false)).Wait(); }
                catch (Exception) { }
            }
        }

        private async Task RaiseAsync(SignalRConnection connection, Func<Hub, Task> call)
        {
            foreach (string name in connection.HubNames)
            {
                Hub hub = _hubActivator(_hubs[name]);
                hub.Context = new Hubs.HubCallerContext(connection.Id);
                await call(hub);
            }
        }

        /// <summary>
        /// The hubs named in connectionData ([{"name":"hub"}], lowercased by the clients).
        /// </summary>
        private IEnumerable<Type> HubNames(HttpListenerRequest request)
        {
            string data = request.QueryString["connectionData"];
            var types = new List<Type>();
            foreach (JToken entry in string.IsNullOrEmpty(data) ? new JArray() : JArray.Parse(data))
            {
                string name = (string)((JObject)entry).GetValue("name", StringComparison.OrdinalIgnoreCase);
                if (!_hubs.TryGetValue(name ?? "", out Type type))
                    throw new InvalidOperationException("'" + name + "' Hub could not be resolved.");
                types.Add(type);
            }
            return types;
        }

        private static string Token(HttpListenerRequest request)
        {
            string token = request.QueryString["connectionToken"];
            if (string.IsNullOrEmpty(token))
                throw new InvalidOperationException("The connection token is missing.");
            return token;
        }

        private static void RequireLongPolling(HttpListenerRequest request)
        {
            if (!string.Equals(request.QueryString["transport"], "longPolling", StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException("Only the longPolling transport is served.");
        }

        private static async Task<Dictionary<string, string>> ReadForm(HttpListenerRequest request)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = await reader.ReadToEndAsync();
            return body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .GroupBy(pair => WebUtility.UrlDecode(pair[0]))
                .ToDictionary(g => g.Key, g => WebUtility.UrlDecode(g.First().Length > 1 ? g.First()[1] : ""));
        }

        private static async Task Write(HttpListenerResponse response, int status, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = status;
            response.ContentType = status == 200 ? "application/json; charset=UTF-8" : "text/plain; charset=UTF-8";
            response.ContentLength64 = bytes.Length;
            await response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
            response.Close();
        }
    }

    /// <summary>
    /// One client connection: the hub messages queued for its next poll.
    /// </summary>
    internal sealed class SignalRConnection
    {
        private readonly object _lock = new object();
        private readonly List<JToken> _queue = new List<JToken>();
        private TaskCompletionSource<bool> _signal = new TaskCompletionSource<bool>();
        private long _messageId;
        private int _polls;
        private DateTime _lastSeen = DateTime.UtcNow;

        public SignalRConnection(string id, string[] hubNames)
        {
            Id = id;
            HubNames = hubNames;
        }

        public string Id { get; }
        public string[] HubNames { get; }
        public SignalRServer Server { get; set; }
        public string Cursor { get { lock (_lock) return _messageId.ToString(); } }

        public void Enqueue(JToken message)
        {
            lock (_lock)
            {
                _queue.Add(message);
                _messageId++;
                _signal.TrySetResult(true);
            }
        }

        public void Close()
        {
            lock (_lock)
                _signal.TrySetResult(true);
        }

        public void Touch()
        {
            lock (_lock)
                _lastSeen = DateTime.UtcNow;
        }

        public bool IsIdleFor(TimeSpan timeout)
        {
            lock (_lock)
                return _polls == 0 && DateTime.UtcNow - _lastSeen > timeout;
        }

        /// <summary>
        /// Waits until a message is queued or the timeout passes, then hands over all queued messages.
        /// </summary>
        public async Task<JObject> PollAsync(TimeSpan timeout)
        {
            Task signal;
            lock (_lock)
            {
                _polls++;
                if (_queue.Count == 0)
                    _signal = new TaskCompletionSource<bool>();
                signal = _queue.Count == 0 ? _signal.Task : Task.CompletedTask;
            }
            await Task.WhenAny(signal, Task.Delay(timeout));
            lock (_lock)
            {
                _polls--;
                _lastSeen = DateTime.UtcNow;
                var response = new JObject { ["C"] = _messageId.ToString(), ["M"] = new JArray(_queue) };
                _queue.Clear();
                return response;
            }
        }
    }
}
