namespace ChromaBroadcasterLib.Common
{
    /// <summary>
    /// Adds and removes the broadcaster as a connected device and re-applies its lighting.
    /// </summary>
    public interface IChromaBroadcasterManager
    {
        void AddChromaBroadcasterDevice();
        void RemoveChromaBroadcasterDevice();
        void RemoveChromaBroadcasterModule();
        void RefreshChromaBroadcasterSettings();
    }
}
