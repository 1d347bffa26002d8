/*
 * Configurator for the broadcaster device. The constructor copies the feature Guids into Features,
 * sets the device instance and hands itself to the shared feature implementation. DoCommand then
 * runs commands against that implementation.
 */
using Common.Configurator;
using Common.Internal;
using Common.DeviceDetection;
using System.Collections.Generic;

namespace ChromaBroadcasterLib.Configurator
{
    public class ChromaBroadcaster : BaseConfigurator
    {
        private readonly ChromaBroadcasterFeatureImpl _implementation;

        public ChromaBroadcaster(ITextLogger logger,
                        IThreadSafeList<ConnectedDevice> connectedDevices,
                        ChromaBroadcasterDeviceInstance instance,
                        ChromaBroadcasterFeatureList features,
                        ChromaBroadcasterFeatureImpl implementation)
            :
            base(logger, connectedDevices)
        {
            Features.AddRange(features);
            this.DeviceInstance = instance;
            this._implementation = implementation;
            // Back-reference so the singleton implementation can reach this configurator.
            this._implementation.Configurator = this;
        }

        public override bool DoCommand<TFeature, TResult>(IConfiguratorCommand<TFeature, TResult> command)
        {
            // When CanExecute is false nothing runs, yet the method still returns true unless the
            // command set Error.
            if (command.CanExecute(this))
            {
                // The as cast yields null when the implementation does not resolve TFeature, and
                // the command receives that null.
                command.Execute(_implementation as IFeatureResolver<TFeature>);
            }

            // If there is no error, return true to indicate execute/resolution succeeded.
            return string.IsNullOrEmpty(command.Error);
        }
    }
}
