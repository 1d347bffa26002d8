/*
 * Contract for a detector that starts and stops, raises status events, reads the broadcaster and
 * its Device, and toggles global and per-app enabling; every method but GetChromaBroadcasterDevice
 * returns a bool.
 */
using Contract.Common;
using Contract.ChromaBroadcasterLib;

namespace Contract.ChromaBroadcasterLib
{
    public interface IChromaBroadcasterDeviceDetection
    {
        event OnChromaBroadcasterStatusChanged ChromaBroadcasterStatusChanged;
        event OnChromaBroadcasterStatusChanged ChromaBroadcasterStatusChangedSR;

        bool Start();
        bool Stop();
        bool GetChromaBroadcaster(out ChromaBroadcaster broadcaster);
        bool SetGlobalEnabled(bool bOn);
        bool SetAppEnabled(string appName, bool bOn);
        bool GetAppStreamingState(string appName, ref bool bOn);
        Device GetChromaBroadcasterDevice();
    }
}
