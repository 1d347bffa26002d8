// Stand-in for the host UI's interface of its SignalR client of the broadcaster hub.
using System;
using System.Threading.Tasks;
using Contract.ChromaBroadcasterLib;

namespace Ixtelin.Synapse3.Common.Interfaces
{
    public interface IChromaBroadcasterHub
    {
        /// <summary>
        /// Raised with each status the service's hub relays.
        /// </summary>
        event Action<ChromaBroadcasterStatus> OnChromaBroadcasterStatusChanged;

        /// <summary>
        /// Connects to the hub; connecting again while connected does nothing.
        /// </summary>
        Task Start();
    }
}
