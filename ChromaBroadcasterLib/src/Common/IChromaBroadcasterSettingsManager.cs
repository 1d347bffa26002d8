/*
 * Exposes the single operation that refreshes the broadcaster's lighting settings.
 */
namespace ChromaBroadcasterLib.Common
{
    public interface IChromaBroadcasterSettingsManager
    {
        void RefreshChromaBroadcasterSettings();
    }
}
