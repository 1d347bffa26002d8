/*
 * Sends device-level settings for a Chroma broadcaster (feature mode, LED power state and LED
 * brightness region) to resolvers picked per product in the constructor. Each feature offers only
 * Set. Each Set passes a non-null item to its resolver, logs and returns false when that resolver
 * is missing or reports failure, and returns true for a null item without contacting the resolver.
 * Unlike profile-level data handling, it keeps no device detection reference and does no work
 * across features.
 */
namespace ChromaBroadcasterLib.Configurator
{
    using global::Common.Internal;
    using Contract.Feature;
    using Contract.Feature.Mode;
    using Contract.LedBrightnessRegionLib;
    using Contract.LedPowerStateLib;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Defines the <see cref="DeviceChromaBroadcasterFeatureImpl" />
    /// </summary>
    public class DeviceChromaBroadcasterFeatureImpl :
        IFeatureResolver<FeatureMode>,
        IFeatureResolver<LedPowerState>,
        IFeatureResolver<LedBrightnessRegion>
    {
        /// <summary>
        /// Defines the _logger
        /// </summary>
        private readonly ITextLogger _logger;

        /// <summary>
        /// Defines the _featureModeResolver
        /// </summary>
        private readonly IDeviceFeatureResolver<FeatureMode> _featureModeResolver;

        /// <summary>
        /// Defines the _ledPowerStateResolver
        /// </summary>
        private readonly IDeviceFeatureResolver<LedPowerState> _ledPowerStateResolver;

        /// <summary>
        /// Defines the _ledBrightnessRegionResolver
        /// </summary>
        private readonly IDeviceFeatureResolver<LedBrightnessRegion> _ledBrightnessRegionResolver;

        /// <summary>
        /// DeviceChromaBroadcasterFeatureImpl
        /// </summary>
        /// <param name="logger">ITextLogger</param>
        /// <param name="device">ChromaBroadcasterDevice</param>
        /// <param name="featureModeResolvers">IEnumerable<FeatureModeResolver></param>
        /// <param name="ledPowerStatesResolvers">IEnumerable<LedPowerStatesResolver></param>
        /// <param name="ledBrightnessRegionResolvers">IEnumerable<LedBrightnessRegionResolver></param>
        public DeviceChromaBroadcasterFeatureImpl(
            ITextLogger logger,
            ChromaBroadcasterDeviceInstance device,
            IEnumerable<IDeviceFeatureResolver<FeatureMode>> featureModeResolvers,
            IEnumerable<IDeviceFeatureResolver<LedPowerState>> ledPowerStatesResolvers,
            IEnumerable<IDeviceFeatureResolver<LedBrightnessRegion>> ledBrightnessRegionResolvers)
        {
            _logger = logger;

            // Selection uses an exact Product_ID match first, then the Id 0 fallback, and
            // otherwise null. With resolvers of Ids 0 and 12, a device with Product_ID 12 gets the
            // Id-12 resolver and any other ID gets the Id-0 one.
            _featureModeResolver =
                featureModeResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID) ??
                featureModeResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            _ledPowerStateResolver =
                ledPowerStatesResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID) ??
                ledPowerStatesResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            _ledBrightnessRegionResolver =
                ledBrightnessRegionResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID) ??
                ledBrightnessRegionResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            // These errors include the Product_ID so a missing resolver can be traced to its
            // device. Construction still succeeds, and later Set calls for that feature return
            // false.
            if (_featureModeResolver == null)
            {
                logger.Error("Device feature mode resolver unavailable for device {0}.", device.Product_ID);
            }

            if (_ledPowerStateResolver == null)
            {
                logger.Error("Device led power state resolver unavailable for device {0}.", device.Product_ID);
            }

            if (_ledBrightnessRegionResolver == null)
            {
                logger.Error("Device led brightness region resolver unavailable for device {0}.", device.Product_ID);
            }
        }

        #region IFeatureMode

        /// <summary>
        /// The Set
        /// </summary>
        /// <param name="item">The item<see cref="FeatureMode"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Set(FeatureMode item)
        {
            if (_featureModeResolver != null)
            {
                // A null item returns true without calling the resolver, so false means only a
                // missing resolver or a reported failure.
                if (item != null)
                {
                    if (_featureModeResolver.Set(item) == false)
                    {
                        _logger.Error($"Failed to set using device _featureModeResolver: {item}");

                        return false;
                    }
                }

                return true;
            }

            _logger.Error("device _featureModeResolver is null");

            return false;
        }

        #endregion IFeatureMode

        #region ILedPowerState

        /// <summary>
        /// The Set
        /// </summary>
        /// <param name="item">The item<see cref="LedPowerState"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Set(LedPowerState item)
        {
            if (_ledPowerStateResolver != null)
            {
                // Follows the same null-item rule as the feature mode Set: nothing is sent and
                // true is returned.
                if (item != null)
                {
                    if (_ledPowerStateResolver.Set(item) == false)
                    {
                        _logger.Error($"Failed to set using device _ledPowerState: {item}");

                        return false;
                    }
                }

                return true;
            }

            _logger.Error("device _ledPowerState is null");

            return false;
        }

        #endregion ILedPowerState

        #region ILedBrightnessResolver

        /// <summary>
        /// The Set
        /// </summary>
        /// <param name="item">The item<see cref="LedBrightnessRegion"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Set(LedBrightnessRegion item)
        {
            if (_ledBrightnessRegionResolver != null)
            {
                // Follows the same null-item rule; a non-null region is sent to the resolver
                // as-is, with its failure logged using the item's text form.
                if (item != null)
                {
                    if (_ledBrightnessRegionResolver.Set(item) == false)
                    {
                        _logger.Error($"Failed to set using device _ledBrightnessRegionResolver: {item}");

                        return false;
                    }
                }

                return true;
            }

            _logger.Error("device _ledBrightnessRegionResolver is null");

            return false;
        }

        #endregion ILedBrightnessResolver
    }
}
