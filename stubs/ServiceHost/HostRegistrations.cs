// Stand-in for the host service's container set-up: the host services it hands to its modules.
using Common.ChromaSDKLib;
using Common.Configurator;
using Common.DeviceDetection;
using Common.Host;
using Common.Internal;
using Common.IxtelinCentral.Accounts;
using Common.IxtelinCentral.Updates;
using Common.LightingLib;
using Common.Storage;
using Common.Storage.Basic;
using Common.ProfileLib;
using Contract.ChromaBroadcasterLib;
using Contract.Feature.Mode;
using Contract.LedBrightnessRegionLib;
using Contract.LedPowerSettingsLib;
using Contract.LedPowerStateLib;
using Contract.UISettingsLib;
using ChromaBroadcasterLib;
using ChromaBroadcasterLib.Hub;
using SimpleInjector;
using SimpleInjector.Integration.WebApi;
using System.Collections.Generic;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Dispatcher;

namespace ServiceHost
{
    public static class HostRegistrations
    {
        /// <summary>
        /// The host's container: its services, the service module's package, the hub and the
        /// module's Web API controllers for config; verified.
        /// </summary>
        public static Container Compose(string appsFile, string dataFolder, HttpConfiguration config)
        {
            Container container = new Container();
            Register(container, appsFile, dataFolder);
            new ChromaBroadcasterHubPackage().RegisterServices(container);
            container.Register<ChromaBroadcasterHub>();
            // Controllers come from the service module only: other assemblies loaded in the process
            // (the UI's WPF ones) do not load their types under Mono.
            config.Services.Replace(typeof(IAssembliesResolver), new ModuleAssemblies());
            container.RegisterWebApiControllers(config);
            container.Verify();
            return container;
        }

        /// <summary>
        /// Registers the host services: the broadcaster's apps come from appsFile, storage lies
        /// below dataFolder.
        /// </summary>
        public static void Register(Container container, string appsFile, string dataFolder)
        {
            container.RegisterSingleton<ITextLogger, ConsoleLogger>();
            container.RegisterSingleton<IThreadSafeList<ConnectedDevice>, ConnectedDeviceList>();
            container.RegisterSingleton<IDeviceDetection, DeviceDetection>();
            container.RegisterSingleton<IChromaBroadcasterDeviceDetection>(new BroadcasterDevice(appsFile));
            container.RegisterSingleton<IChromaSDKManager>(new ChromaSDKManager(appsFile));
            container.RegisterSingleton<IServerWriter, JsonServerWriter>();
            container.RegisterSingleton<ILocalWriter, LocalWriter>();
            container.RegisterSingleton(new Utility(dataFolder));
            container.RegisterSingleton<IAccounts, Accounts>();
            container.RegisterSingleton<IUpdates, Updates>();
            container.RegisterSingleton<ISystemEvents, HostSystemEvents>();
            container.RegisterSingleton<ILightingEffectsManager, LightingEffectsManager>();
            container.RegisterSingleton<IConfiguratorManager, ConfiguratorManager>();

            // The default resolvers (Id 0): stored data, and writes to the device.
            container.RegisterCollection<IDataProfileResolver>(new[] { new ProfileResolver() });
            container.RegisterCollection<IDataFeatureResolver<UISettings>>(new[] { new DataFeatureResolver<UISettings>(s => s.Profile?.Guid.ToString()) });
            container.RegisterCollection<IDataFeatureResolver<LedBrightnessRegion>>(new[] { new DataFeatureResolver<LedBrightnessRegion>(r => r.Profile?.Guid + "/" + r.RegionId) });
            container.RegisterCollection<IDataFeatureResolver<LedPowerSettings>>(new[] { new DataFeatureResolver<LedPowerSettings>(p => p.Profile?.Guid.ToString()) });
            container.RegisterCollection<IDeviceFeatureResolver<FeatureMode>>(new[] { new DeviceFeatureResolver<FeatureMode>() });
            container.RegisterCollection<IDeviceFeatureResolver<LedPowerState>>(new[] { new DeviceFeatureResolver<LedPowerState>() });
            container.RegisterCollection<IDeviceFeatureResolver<LedBrightnessRegion>>(new[] { new DeviceFeatureResolver<LedBrightnessRegion>() });
        }
    }

    internal sealed class ModuleAssemblies : IAssembliesResolver
    {
        public ICollection<Assembly> GetAssemblies()
        {
            return new[] { typeof(ChromaBroadcasterHubPackage).Assembly };
        }
    }
}
