/*
 * Registers the library's services in a SimpleInjector container, all as singletons. The device
 * instance and the feature list each get one registration object. That object is both added under
 * the concrete type and appended to a shared collection, so code asking for the concrete class and
 * code enumerating IDeviceInstance or IConfiguratorFeatures gets the same object. The broadcaster
 * manager likewise gets one registration that answers for two interfaces. The configurator is
 * appended to the BaseConfigurator collection, and the hub client list and hub manager are
 * registered for the SignalR side.
 */
using ChromaBroadcasterLib.Configurator;
using Common.Storage;
using Common.Storage.Basic;
using SimpleInjector;
using SimpleInjector.Packaging;
using SimpleInjector.Advanced;
using ChromaBroadcasterLib.Controller;
using ChromaBroadcasterLib.Common;
using SimpleInjector.Diagnostics;
using Common.Internal;
using Contract.ChromaBroadcasterLib;
using Common.Configurator;
using Common.DeviceDetection;
using ChromaBroadcasterLib.Storage;
using ChromaBroadcasterLib.Hub;

namespace ChromaBroadcasterLib
{
    public class ChromaBroadcasterHubPackage : IPackage
    {
        public void RegisterServices(Container container)
        {
            // Register the IDeviceInstance. Specify the class you want to return as its implementation.
            var chromaBroadcasterDeviceRegistration = Lifestyle.Singleton.CreateRegistration<ChromaBroadcasterDeviceInstance>(container);
            // Passing the same registration to AddRegistration and AppendToCollection keeps a
            // single instance; two separate CreateRegistration calls would give two singletons.
            container.AddRegistration(typeof(ChromaBroadcasterDeviceInstance), chromaBroadcasterDeviceRegistration);
            container.AppendToCollection(typeof(IDeviceInstance), chromaBroadcasterDeviceRegistration);

            // Register the IConfiguratorFeatures. Specify the class you want to return as its implementation.
            var chromaBroadcasterFeaturesRegistration = Lifestyle.Singleton.CreateRegistration<ChromaBroadcasterFeatureList>(container);
            container.AddRegistration(typeof(ChromaBroadcasterFeatureList), chromaBroadcasterFeaturesRegistration);
            container.AppendToCollection(typeof(IConfiguratorFeatures), chromaBroadcasterFeaturesRegistration);

            container.Register<ChromaBroadcasterFeatureImpl>(Lifestyle.Singleton);
            container.Register<ChromaBroadcasterProfileToDevice>(Lifestyle.Singleton);
            container.Register<DeviceChromaBroadcasterFeatureImpl>(Lifestyle.Singleton);
            container.Register<DataChromaBroadcasterFeatureImpl>(Lifestyle.Singleton);
            // Qualified as Configurator.ChromaBroadcaster to pick the configurator class rather
            // than the Contract.ChromaBroadcasterLib type of the same name, which is also imported
            // here.
            container.AppendToCollection(typeof(BaseConfigurator), Lifestyle.Singleton.CreateRegistration<Configurator.ChromaBroadcaster>(container));

            // Initialize hub stuff
            container.Register<IThreadSafeList<ChromaBroadcasterClient>, ChromaBroadcasterClientList>(Lifestyle.Singleton);
            container.Register<IChromaBroadcasterHubManager, ChromaBroadcasterHubManager>(Lifestyle.Singleton);

            // Initialize everything else
            container.Register<IChromaBroadcasterStorage, ChromaBroadcasterDataResolver>(Lifestyle.Singleton);
            var broadcasterRegistration = Lifestyle.Singleton.CreateRegistration<ChromaBroadcasterManager>(container);
            // Both interfaces share broadcasterRegistration, so a settings refresh through
            // IChromaBroadcasterSettingsManager acts on the same ChromaBroadcasterManager that
            // IChromaBroadcasterManager returns.
            container.AddRegistration(typeof(IChromaBroadcasterManager), broadcasterRegistration);
            container.AddRegistration(typeof(IChromaBroadcasterSettingsManager), broadcasterRegistration);
        }
    }
}
