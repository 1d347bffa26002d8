using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Common.Internal;
using Contract.ChromaBroadcasterLib;
using Contract.Common;
using Ixtelin.Synapse3.Common;
using Xunit;

namespace ChromaBroadcaster.Tests
{
    /// <summary>
    /// Tests that point the service address at their own host share one collection, so they never run at once.
    /// </summary>
    [CollectionDefinition(Name)]
    public class ServiceAddressCollection
    {
        public const string Name = "ServiceAddress";
    }

    [Collection(ServiceAddressCollection.Name)]
    public class ServiceHubRelayTests
    {
        // S7: the device's status change for a putapp reaches a hub client over SignalR; a stopped client leaves the manager's list.
        [Fact]
        public async Task PutAppStatusReachesHubClientUntilItStops()
        {
            using (var host = new ServiceTestHost())
            {
                Environment.SetEnvironmentVariable(ServiceAddress.Setting, new Uri(host.Http.BaseAddress, "/").ToString());
                var clients = host.Get<IThreadSafeList<ChromaBroadcasterLib.Hub.ChromaBroadcasterClient>>();
                var hub = ChromaBroadcasterHubClient.Instance();
                var received = new TaskCompletionSource<bool>();
                Action<ChromaBroadcasterStatus> handler = status => { if (status == ChromaBroadcasterStatus.APP_ENABLED_CHANGE) received.TrySetResult(true); };
                hub.OnChromaBroadcasterStatusChanged += handler;
                try
                {
                    await hub.Start();
                    Assert.Single(clients.List);

                    var put = await host.Http.PutAsync("putapp", new StringContent("{\"Name\":\"Beta\",\"ID\":2,\"State\":1}", Encoding.UTF8, "application/json"));
                    Assert.Equal("true", await put.Content.ReadAsStringAsync());
                    Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(15000)));
                }
                finally
                {
                    hub.Stop();
                    hub.OnChromaBroadcasterStatusChanged -= handler;
                    Environment.SetEnvironmentVariable(ServiceAddress.Setting, null);
                }
                Assert.Empty(clients.List);
            }
        }
    }
}
