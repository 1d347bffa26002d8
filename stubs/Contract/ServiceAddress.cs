// Stand-in for the hosts' shared service address setting: the host service listens on it and the host UI's clients call it.
using System;

namespace Contract.Common
{
    public static class ServiceAddress
    {
        /// <summary>
        /// Name of the environment variable that overrides the address.
        /// </summary>
        public const string Setting = "CHROMABROADCASTER_SERVICE_URL";

        /// <summary>
        /// Base URL of the host service, ending in a slash; read on every call so a run can point
        /// it at another loopback port.
        /// </summary>
        public static string BaseUrl
        {
            get
            {
                string url = Environment.GetEnvironmentVariable(Setting);
                if (string.IsNullOrEmpty(url))
                    url = "http://127.0.0.1:54236/";
                return url.EndsWith("/") ? url : url + "/";
            }
        }
    }
}
