/*
 * Composes the service host's container from an apps file name, the temp folder and a Web API
 * configuration, then checks how the broadcaster module is registered. The controller resolves,
 * storage maps to the data resolver, and the hub manager comes back as one shared instance.
 * Exactly one configurator is registered, and one manager object serves both manager interfaces.
 */
using System.IO;
using System.Linq;
using System.Web.Http;
using ChromaBroadcasterLib.Common;
using ChromaBroadcasterLib.Controller;
using ChromaBroadcasterLib.Hub;
using ChromaBroadcasterLib.Storage;
using Common.Configurator;
using Contract.ChromaBroadcasterLib;
using ServiceHost;
using Xunit;

namespace ChromaBroadcaster.Tests
{
    public class ServiceRegistrationTests
    {
        // S1: the package joins the host's container; it verifies and the module's services resolve.
        [Fact]
        public void PackageRegistersTheModuleIntoTheHostContainer()
        {
            var container = HostRegistrations.Compose("apps.json", Path.GetTempPath(), new HttpConfiguration());

            Assert.NotNull(container.GetInstance<ChromaBroadcasterController>());
            Assert.IsType<ChromaBroadcasterDataResolver>(container.GetInstance<IChromaBroadcasterStorage>());
            Assert.Same(container.GetInstance<IChromaBroadcasterHubManager>(), container.GetInstance<IChromaBroadcasterHubManager>());
            Assert.IsType<ChromaBroadcasterLib.Configurator.ChromaBroadcaster>(container.GetAllInstances<BaseConfigurator>().Single());
            Assert.IsType<ChromaBroadcasterManager>(container.GetInstance<IChromaBroadcasterManager>());
            // Getting the same object through both interfaces shows a single manager instance is
            // registered under both contracts.
            Assert.Same(container.GetInstance<IChromaBroadcasterManager>(), container.GetInstance<IChromaBroadcasterSettingsManager>());
        }
    }
}
