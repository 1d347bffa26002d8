using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ChromabroadcasterLib;
using Contract.ChromaBroadcasterLib;
using Contract.Common;
using Ixtelin.Synapse3.Common;
using Xunit;

namespace ChromaBroadcaster.Tests
{
    [Collection(ServiceAddressCollection.Name)]
    public class UiConnectTabTests
    {
        // U2: tab 1 lists the device's apps whose executable exists; the toggles change the device; a device status reloads the list;
        // after the page unloads, tab 1 builds a new view model that works against the service.
        [Fact]
        public async Task ConnectTabListsTogglesAndReloadsThroughTheService()
        {
            string folder = Path.Combine(Path.GetTempPath(), "cbui-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string alpha = Path.Combine(folder, "alpha.exe"), beta = Path.Combine(folder, "beta.exe"), gamma = Path.Combine(folder, "gamma.exe");
            File.WriteAllText(alpha, "");
            File.WriteAllText(beta, "");
            string apps = "[{\"Name\":\"Alpha\",\"ID\":1,\"Path\":" + Json(alpha) + ",\"IsBroadcasting\":true,\"State\":1}," +
                          "{\"Name\":\"Beta\",\"ID\":2,\"Path\":" + Json(beta) + ",\"State\":0}," +
                          "{\"Name\":\"Gamma\",\"ID\":3,\"Path\":" + Json(gamma) + ",\"State\":1}]";
            using (var host = new ServiceTestHost(apps))
            {
                Environment.SetEnvironmentVariable(ServiceAddress.Setting, new Uri(host.Http.BaseAddress, "/").ToString());
                var vm = new ChromabroadcasterViewModel(new SynchronizationContext());
                try
                {
                    vm.SelectedTabIndex = 1;
                    var tab = vm.ChromaConnectDataContext;
                    Assert.Equal(new uint[] { 1, 2 }, tab.AppList.Select(a => a.Id));
                    Assert.Equal(new[] { true, false }, tab.AppList.Select(a => a.IsEnabled));
                    Assert.True(tab.IsChromaBroadcasterEnabled);
                    Assert.True(await Until(() => tab.AppList[0].IsAppBroadcasting));
                    Assert.False(tab.AppList[1].IsAppBroadcasting);

                    tab.IsChromaBroadcasterEnabled = false;
                    tab.ChromaConnectStateChangedCommand.Execute(null);
                    Assert.True(await Until(() => Get().State == 0));

                    tab.AppList[1].IsEnabled = true;
                    tab.ChromaConnectAppStateChangedCommand.Execute(2u);
                    Assert.True(await Until(() => Get().Apps.Single(a => a.ID == 2).State == (uint)APP_STATE.STREAMING));

                    vm.SelectedTabIndex = 0;
                    vm.SelectedTabIndex = 1;
                    Assert.Same(tab, vm.ChromaConnectDataContext);

                    await ChromaBroadcasterHubClient.Instance().Start();
                    File.WriteAllText(gamma, "");
                    ((ServiceHost.BroadcasterDevice)host.Get<IChromaBroadcasterDeviceDetection>()).ReportStatus(ChromaBroadcasterStatus.NEW_APP_LAUNCHED);
                    Assert.True(await Until(() => tab.AppList.ToArray().Any(a => a.Id == 3)));

                    // The page unloads (MainControl resets the tab, then runs UnLoadedCommand) and loads again.
                    vm.SelectedTabIndex = -1;
                    vm.UnLoadedCommand.Execute(null);
                    vm.SelectedTabIndex = 0;
                    vm.SelectedTabIndex = 1;
                    var reloaded = vm.ChromaConnectDataContext;
                    Assert.NotSame(tab, reloaded);
                    Assert.Equal(new uint[] { 1, 2, 3 }, reloaded.AppList.Select(a => a.Id).OrderBy(id => id));
                    reloaded.AppList.Single(a => a.Id == 2).IsEnabled = false;
                    reloaded.ChromaConnectAppStateChangedCommand.Execute(2u);
                    Assert.True(await Until(() => Get().Apps.Single(a => a.ID == 2).State == (uint)APP_STATE.DISABLED));
                }
                finally
                {
                    vm.UnLoadedCommand.Execute(null);
                    ChromaBroadcasterHubClient.Instance().Stop();
                    Environment.SetEnvironmentVariable(ServiceAddress.Setting, null);
                    Directory.Delete(folder, true);
                }
            }
        }

        private static string Json(string s) => Newtonsoft.Json.JsonConvert.SerializeObject(s);

        private static Contract.ChromaBroadcasterLib.ChromaBroadcaster Get()
        {
            using (var client = new ChromaBroadcasterClient())
                return client.GetChromaBroadcaster();
        }

        private static async Task<bool> Until(Func<bool> condition)
        {
            for (int i = 0; i < 150 && !condition(); i++)
                await Task.Delay(100);
            return condition();
        }
    }
}
