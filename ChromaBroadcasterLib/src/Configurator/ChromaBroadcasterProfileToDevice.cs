/*
 * Pushes the per-app LED brightness of a device's active profile to the device. It reads the
 * active profile through the data implementation and fetches the broadcaster's app list from
 * device detection. For each app it then reads the brightness stored under the app's ID and sets
 * it through the device implementation.
 */
using Common.Internal;
using Contract.Common;
using Contract.ChromaBroadcasterLib;
using Contract.LedBrightnessRegionLib;

namespace ChromaBroadcasterLib.Configurator
{
    public class ChromaBroadcasterProfileToDevice
    {
        private readonly ITextLogger _logger;
        private readonly DeviceChromaBroadcasterFeatureImpl _deviceImpl;
        private readonly DataChromaBroadcasterFeatureImpl _dataImpl;
        private readonly IChromaBroadcasterDeviceDetection _manager;

        public ChromaBroadcasterProfileToDevice(ITextLogger logger, IChromaBroadcasterDeviceDetection manager, DeviceChromaBroadcasterFeatureImpl deviceImpl, DataChromaBroadcasterFeatureImpl dataImpl)
        {
            _logger = logger;
            _manager = manager;
            _deviceImpl = deviceImpl;
            _dataImpl = dataImpl;
        }

        public bool SetActiveProfileToDevice(Device device)
        {
            // Returns false before any lookup when either implementation was not injected.
            if (_deviceImpl == null || _dataImpl == null)
                return false;

            Contract.Common.Profile profile = new Contract.Common.Profile();
            profile.Device = device;

            if(!_dataImpl.Get(ref profile) || profile == null)
            {
                this._logger.Error("Data - Failed to get active profile.");
                return false;
            }

            Contract.ChromaBroadcasterLib.ChromaBroadcaster cb;
            // Returns false without logging when detection cannot supply the broadcaster.
            if (!this._manager.GetChromaBroadcaster(out cb))
            {
                return false;
            }

            foreach (ChromaBroadcasterApp app in cb.Apps)
            {
                LedBrightnessRegion regionBrightness = new LedBrightnessRegion();
                regionBrightness.Profile = profile;
                regionBrightness.RegionId = app.ID;

                // The || short-circuits, so Set is skipped when the stored brightness cannot be
                // read. Either failure is only logged and the loop goes on, so one bad app does
                // not block the rest and the method still returns true.
                if (!_dataImpl.Get(ref regionBrightness) || _deviceImpl.Set(regionBrightness) != true)
                {
                    this._logger.Error("Failed to set active ledbrightnessregion.");
                }
            }

            return true;
        }
    }
}
