/*
 * Guid list of the features the broadcaster device offers. It serves as its own
 * IConfiguratorFeatures.Features, and the configurator copies it into its Features when
 * constructed.
 */
using Common.Configurator;
using Common.Internal;
using Contract.Feature.Mode;
using Contract.UISettingsLib;
using Contract.LedPowerStateLib;
using Contract.LightingEffectsLib;
using Contract.IdenticalRegionLightingEffectsLib;
using Contract.ChromaSDKLib;
using Contract.Common;
using Contract.LedPowerSettingsLib;
using System;
using System.Collections.Generic;

namespace ChromaBroadcasterLib.Configurator
{
    public class ChromaBroadcasterFeatureList : List<Guid>, IConfiguratorFeatures
    {
        public ChromaBroadcasterFeatureList(ChromaBroadcasterDeviceInstance instance)
        {
            this.Add(FeatureMode._id);
            this.Add(UISettings._id);
            this.Add(LedPowerState._id);
            this.Add(LightingEffects._id);
            this.Add(IdenticalRegionLightingEffects._id);
            this.Add(ChromaSDK._id);
            this.Add(Contract.Common.Profile._id);
            this.Add(LedPowerSettings._id);
            // Initialize IConfiguratorFeatures values
            this.DeviceInstance = instance;
            // Features refers to this same list, not a copy, so later Add calls show up through
            // Features too.
            this.Features = this;
        }

        /// <summary>
        /// Both properties have public setters, so either can be repointed after construction.
        /// </summary>
        public IDeviceInstance DeviceInstance { get; set; }
        public IEnumerable<Guid> Features { get; set; }
    }
}
