// Stand-in for the host UI's SignalR client of the service's broadcaster hub.
using System;
using System.Threading.Tasks;
using Contract.ChromaBroadcasterLib;
using Contract.Common;
using Ixtelin.Synapse3.Common.Interfaces;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Transports;

namespace Ixtelin.Synapse3.Common
{
    /// <summary>
    /// One shared connection to the hub at the service address, over long polling (the service's
    /// hub serves no other transport).
    /// </summary>
    public class ChromaBroadcasterHubClient : IChromaBroadcasterHub
    {
        private static readonly ChromaBroadcasterHubClient instance = new ChromaBroadcasterHubClient();
        private readonly object gate = new object();
        private HubConnection connection;
        private Task starting;

        public static ChromaBroadcasterHubClient Instance()
        {
            return instance;
        }

        public event Action<ChromaBroadcasterStatus> OnChromaBroadcasterStatusChanged;

        public Task Start()
        {
            lock (gate)
            {
                if (connection != null && connection.State != ConnectionState.Disconnected)
                    return starting;
                connection?.Dispose();
                connection = new HubConnection(ServiceAddress.BaseUrl);
                IHubProxy proxy = connection.CreateHubProxy("ChromaBroadcasterHub");
                proxy.On<ChromaBroadcasterStatus>("OnChromaBroadcasterStatusChanged", status => OnChromaBroadcasterStatusChanged?.Invoke(status));
                starting = connection.Start(new LongPollingTransport());
                return starting;
            }
        }

        /// <summary>
        /// Disconnects (the service sees the client stop); a later Start connects again.
        /// </summary>
        public void Stop()
        {
            lock (gate)
            {
                connection?.Stop();
                connection?.Dispose();
                connection = null;
            }
        }
    }
}
