// Stand-in for the host UI's HTTP client of the service's broadcaster controller.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Contract.ChromaBroadcasterLib;
using Contract.Common;
using Ixtelin.Synapse3.Common.Interfaces;
using Newtonsoft.Json;

namespace Ixtelin.Synapse3.Common
{
    /// <summary>
    /// Calls the controller's routes under the service address; a call the service refuses gives
    /// null or false.
    /// </summary>
    public class ChromaBroadcasterClient : IChromaBroadcasterClient
    {
        private readonly HttpClient client = new HttpClient { BaseAddress = new Uri(ServiceAddress.BaseUrl) };

        public ChromaBroadcaster GetChromaBroadcaster()
        {
            return SendAsync<ChromaBroadcaster>(HttpMethod.Get, "chromabroadcaster/get", null).GetAwaiter().GetResult();
        }

        public Task<bool> SetChromaBroadcasterGlobalEnabledAsync(bool state)
        {
            return SendAsync<bool>(HttpMethod.Put, "chromabroadcaster/putglobalenabled?state=" + state.ToString().ToLowerInvariant(), null);
        }

        public bool SetChromaBroadcasterApp(ChromaBroadcasterApp app)
        {
            return SendAsync<bool>(HttpMethod.Put, "chromabroadcaster/putapp", app).GetAwaiter().GetResult();
        }

        public Task<bool> GetBroadcastingStatus(string appName)
        {
            return SendAsync<bool>(HttpMethod.Get, "chromabroadcaster/getbroadcaststatus?appName=" + Uri.EscapeDataString(appName ?? string.Empty), null);
        }

        private async Task<T> SendAsync<T>(HttpMethod method, string route, object body)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(method, route))
            {
                if (body != null)
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                else if (method == HttpMethod.Put)
                    request.Content = new StringContent(string.Empty);
                using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                        return default(T);
                    return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }
            }
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
