/*
 * Keeps the list of connected broadcaster clients and pushes status changes to every client of the
 * hub. It subscribes to the detection status event once, at construction. The hub context used for
 * broadcasting is only fetched in OnConnected, so status changes raised before any client has
 * connected are dropped.
 */
using Common.Internal;
using Contract.ChromaBroadcasterLib;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using System.Collections.Generic;

namespace ChromaBroadcasterLib.Hub
{
    public class ChromaBroadcasterHubManager : IChromaBroadcasterHubManager, IHubManager<ChromaBroadcasterHubManager>
    {
        private readonly ITextLogger _logger;
        private IHubContext _context;
        private readonly IThreadSafeList<ChromaBroadcasterClient> _clients;
        private IChromaBroadcasterDeviceDetection _deviceDetection;

        public ChromaBroadcasterHubManager(ITextLogger logger, IThreadSafeList<ChromaBroadcasterClient> clients, IChromaBroadcasterDeviceDetection chromaBroadcasterDeviceDetection)
        {
            _logger = logger;
            _clients = clients;
            _deviceDetection = chromaBroadcasterDeviceDetection;

            _deviceDetection.ChromaBroadcasterStatusChangedSR += this.ChromaBroadcasterStatusChanged;
        }

        public void ChromaBroadcasterStatusChanged(Contract.ChromaBroadcasterLib.ChromaBroadcasterStatus status)
        {
            // Reading the field into a local means the null check and the call use the same
            // context even if OnConnected reassigns it meanwhile.
            IHubContext context = this._context;
            // Clients.All is dynamic, so OnChromaBroadcasterStatusChanged names a client-side
            // method and is not checked at compile time.
            context?.Clients.All.OnChromaBroadcasterStatusChanged(status);
        }

        public void OnConnected(string connectionid)
        {
            this._context = GlobalHost.ConnectionManager.GetHubContext<ChromaBroadcasterHub>();
            _clients?.Add(new ChromaBroadcasterClient(connectionid));
        }

        public void OnDisconnected(bool stopCalled, string connectionid)
        {
            _clients?.Remove(new ChromaBroadcasterClient(connectionid));
        }

        public void OnReconnected(string connectionid)
        {
            // Adds a client entry for the id as OnConnected does, but leaves the hub context as it
            // was.
            _clients?.Add(new ChromaBroadcasterClient(connectionid));
        }
    }
}
