using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Contract.ChromaBroadcasterLib;
using Newtonsoft.Json.Linq;
using ServiceHost;
using Xunit;

namespace ChromaBroadcaster.Tests
{
    public class ServiceControllerTests
    {
        private static string Body(HttpResponseMessage response) => response.Content.ReadAsStringAsync().Result;

        private static HttpResponseMessage Send(ServiceTestHost host, HttpMethod method, string action, string json = null)
        {
            var request = new HttpRequestMessage(method, action);
            if (json != null)
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            return host.Http.SendAsync(request).Result;
        }

        private static JObject GetBroadcaster(ServiceTestHost host) => JObject.Parse(Body(Send(host, HttpMethod.Get, "get")));

        private static Contract.ChromaBroadcasterLib.ChromaBroadcaster GetTyped(ServiceTestHost host) =>
            GetBroadcaster(host).ToObject<Contract.ChromaBroadcasterLib.ChromaBroadcaster>();

        // S2: get returns the device's state and apps; a device that fails gives 500.
        [Fact]
        public void GetReturnsTheDeviceStateAndApps()
        {
            using (var host = new ServiceTestHost())
            {
                var cb = GetBroadcaster(host);
                Assert.Equal(1, (int)cb["State"]);
                Assert.Equal(new[] { "Alpha", "Beta", "Alpha" }, cb["Apps"].Select(a => (string)a["Name"]));
            }
            using (var broken = new ServiceTestHost("not json"))
                Assert.Equal(HttpStatusCode.InternalServerError, Send(broken, HttpMethod.Get, "get").StatusCode);
        }

        // S3: the global switch sets the device, refreshes the broadcaster's lighting and returns the device's answer.
        [Fact]
        public void PutGlobalEnabledSetsTheDeviceAndRefreshes()
        {
            using (var host = new ServiceTestHost())
            {
                Assert.Equal("true", Body(Send(host, HttpMethod.Put, "putglobalenabled?state=false", "")));
                Assert.Equal(0, (int)GetBroadcaster(host)["State"]);
                Assert.Equal(770u, ((LightingEffectsManager)host.Get<Common.LightingLib.ILightingEffectsManager>()).Refreshed.Single().Product_ID);
            }
        }

        // S4: STREAMING enables an app, any other state disables it; no body gives 200 and false.
        [Fact]
        public void PutAppEnablesOnlyForStreaming()
        {
            using (var host = new ServiceTestHost())
            {
                var before = GetTyped(host);
                Assert.Equal("true", Body(Send(host, HttpMethod.Put, "putapp", "{\"Name\":\"Beta\",\"ID\":2,\"State\":1}")));
                Assert.Equal("true", Body(Send(host, HttpMethod.Put, "putapp", "{\"Name\":\"Alpha\",\"ID\":1,\"State\":7}")));
                Assert.Equal(new[] { 0, 1, 1 }, GetBroadcaster(host)["Apps"].Select(a => (int)a["State"]));
                // Same global state and apps (by name and id), so equal, and one entry in a hash set.
                Assert.Single(new HashSet<Contract.ChromaBroadcasterLib.ChromaBroadcaster> { before, GetTyped(host) });

                var empty = Send(host, HttpMethod.Put, "putapp", "");
                Assert.Equal(HttpStatusCode.OK, empty.StatusCode);
                Assert.Equal("false", Body(empty));
            }
        }

        // S5: an app's streaming status comes from the device; an unknown app is not streaming.
        [Fact]
        public void GetBroadcastStatusAnswersFromTheDevice()
        {
            using (var host = new ServiceTestHost())
            {
                Assert.Equal("true", Body(Send(host, HttpMethod.Get, "getbroadcaststatus?appName=Alpha")));
                Assert.Equal("false", Body(Send(host, HttpMethod.Get, "getbroadcaststatus?appName=Nobody")));
            }
        }

        // S6: deleteall deletes the device's storage folder, the one named 770.
        [Fact]
        public void DeleteAllDeletesTheDeviceFolder()
        {
            using (var host = new ServiceTestHost())
            {
                string folder = Path.Combine(host.DataFolder, "Devices", "770");
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "profile.json"), "{}");

                Assert.Equal("true", Body(Send(host, HttpMethod.Delete, "deleteall")));
                Assert.False(Directory.Exists(folder));
                Assert.True(Directory.Exists(host.DataFolder));
            }
        }
    }
}
