namespace ChromaBroadcasterLib.Hub
{
    /// <summary>
    /// Receives the hub's connection calls for each client.
    /// </summary>
    public interface IChromaBroadcasterHubManager
    {
        void OnConnected(string connectionid);
        void OnDisconnected(bool stopCalled, string connectionid);
        void OnReconnected(string connectionid);
    }
}
