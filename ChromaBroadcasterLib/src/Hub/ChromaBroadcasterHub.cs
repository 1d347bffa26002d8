/*
 * SignalR hub that forwards each connection lifecycle event, with the caller's connection id, to
 * the hub manager before letting the base Hub finish the event.
 */
using Common.Internal;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using System.Threading.Tasks;

namespace ChromaBroadcasterLib.Hub
{
    /// <summary>
    /// HubName sets the name clients use for this hub, independent of the class name.
    /// </summary>
    [HubName("ChromaBroadcasterHub")]
    public class ChromaBroadcasterHub : Microsoft.AspNet.SignalR.Hub
    {
        private readonly ITextLogger _logger;
        private readonly IChromaBroadcasterHubManager _manager;

        public ChromaBroadcasterHub(ITextLogger logger, IChromaBroadcasterHubManager manager)
        {
            _logger = logger;
            _manager = manager;
        }

        public override Task OnConnected()
        {
            // The null-conditional call lets the event still complete through base when no manager
            // was injected.
            this._manager?.OnConnected(Context.ConnectionId);
            return base.OnConnected();
        }

        public override Task OnDisconnected(bool stopCalled)
        {
            this._manager?.OnDisconnected(stopCalled, Context.ConnectionId);
            return base.OnDisconnected(stopCalled);
        }

        public override Task OnReconnected()
        {
            this._manager?.OnReconnected(Context.ConnectionId);
            return base.OnReconnected();
        }
    }
}
