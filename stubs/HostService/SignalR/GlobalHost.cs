// Stand-in for the SignalR server's GlobalHost, connection manager and hub context (Clients.All).
using System;
using System.Collections.Concurrent;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hosting;
using Microsoft.AspNet.SignalR.Hubs;
using Newtonsoft.Json.Linq;

namespace Microsoft.AspNet.SignalR
{
    public static class GlobalHost
    {
        public static ConnectionManager ConnectionManager { get; } = new ConnectionManager();
    }

    public interface IHubContext
    {
        IHubConnectionContext<dynamic> Clients { get; }
    }

    /// <summary>
    /// Holds every live connection of every SignalRServer in the process.
    /// </summary>
    public class ConnectionManager
    {
        internal readonly ConcurrentDictionary<string, SignalRConnection> Connections = new ConcurrentDictionary<string, SignalRConnection>();

        public IHubContext GetHubContext<T>() where T : Hub
        {
            return new HubContext(Hub.NameOf(typeof(T)), this);
        }

        // A class cannot implement IHubConnectionContext<dynamic>; <object> is the same type to the runtime.
        private sealed class HubContext : IHubContext, IHubConnectionContext<object>
        {
            public HubContext(string hubName, ConnectionManager manager)
            {
                All = new AllClients(hubName, manager);
            }

            public IHubConnectionContext<dynamic> Clients { get { return this; } }

            public object All { get; }
        }

        /// <summary>
        /// Any method called on it becomes a hub message {H, M, A} queued for every connection of the hub.
        /// </summary>
        private sealed class AllClients : DynamicObject
        {
            private readonly string _hubName;
            private readonly ConnectionManager _manager;

            public AllClients(string hubName, ConnectionManager manager)
            {
                _hubName = hubName;
                _manager = manager;
            }

            public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
            {
                var message = new JObject
                {
                    ["H"] = _hubName,
                    ["M"] = binder.Name,
                    ["A"] = new JArray(args.Select(a => a == null ? JValue.CreateNull() : JToken.FromObject(a)))
                };
                foreach (SignalRConnection connection in _manager.Connections.Values)
                {
                    if (connection.HubNames.Contains(_hubName, StringComparer.OrdinalIgnoreCase))
                        connection.Enqueue(message);
                }
                result = Task.CompletedTask;
                return true;
            }
        }
    }
}

namespace Microsoft.AspNet.SignalR.Hubs
{
    public interface IHubConnectionContext<T>
    {
        T All { get; }
    }
}
