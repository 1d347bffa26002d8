/*
 * Hub client that carries only its SignalR connection id, passed to HubClient.
 */
using Common.Internal;

namespace ChromaBroadcasterLib.Hub
{
    public class ChromaBroadcasterClient : HubClient
    {
        public ChromaBroadcasterClient(string connectionid) : base(connectionid)
        {
        }
    }
}
