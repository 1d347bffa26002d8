// Stand-in for the host service's Common.Configurator library: the configurator base, its command and feature shapes.
using System;
using System.Collections.Generic;
using Common.DeviceDetection;
using Common.Internal;

namespace Common.Configurator
{
    /// <summary>
    /// Reads and writes one feature.
    /// </summary>
    public interface IFeatureResolver<T>
    {
        bool Add(ref T item);
        bool Delete(T item);
        bool Get(ref T item);
        bool Set(T item);
    }

    public interface IConfiguratorCommand<TFeature, TResult>
    {
        bool CanExecute(BaseConfigurator configurator);
        void Execute(IFeatureResolver<TFeature> resolver);
        string Error { get; }
    }

    public interface IConfiguratorFeatures
    {
        IDeviceInstance DeviceInstance { get; set; }
        IEnumerable<Guid> Features { get; set; }
    }

    public interface IConfiguratorImpl
    {
    }

    public interface IConfiguratorManager
    {
    }

    /// <summary>
    /// A device's configurator: its features and the commands it runs.
    /// </summary>
    public abstract class BaseConfigurator
    {
        protected readonly ITextLogger Logger;
        protected readonly IThreadSafeList<ConnectedDevice> ConnectedDevices;

        protected BaseConfigurator(ITextLogger logger, IThreadSafeList<ConnectedDevice> connectedDevices)
        {
            Logger = logger;
            ConnectedDevices = connectedDevices;
        }

        public List<Guid> Features { get; } = new List<Guid>();

        public IDeviceInstance DeviceInstance { get; set; }

        public abstract bool DoCommand<TFeature, TResult>(IConfiguratorCommand<TFeature, TResult> command);
    }
}
