/*
 * Starts the service host in-process on a loopback port found free at construction, with its own
 * temporary folder holding the apps file and a data subfolder. Tests reach it through an HTTP
 * client rooted at the chromabroadcaster route, or resolve services straight from the host's
 * container. Dispose releases the client, stops the host and removes the folder.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using ServiceHost;

namespace ChromaBroadcaster.Tests
{
    /// <summary>
    /// The service host program started on a free loopback port, with an apps file and a data
    /// folder of its own.
    /// </summary>
    public sealed class ServiceTestHost : IDisposable
    {
        /// <summary>
        /// Default apps list: two entries share the name Alpha with different IDs, and only the
        /// first is marked broadcasting.
        /// </summary>
        public const string Apps = "[{\"Name\":\"Alpha\",\"ID\":1,\"IsBroadcasting\":true,\"State\":1},{\"Name\":\"Beta\",\"ID\":2,\"State\":0},{\"Name\":\"Alpha\",\"ID\":3,\"State\":1}]";

        public ServiceTestHost(string apps = Apps)
        {
            Folder = Path.Combine(Path.GetTempPath(), "cbservice-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            DataFolder = Path.Combine(Folder, "data");
            string appsFile = Path.Combine(Folder, "apps.json");
            // A null apps argument leaves no file at the apps path.
            if (apps != null)
                File.WriteAllText(appsFile, apps);

            // Port 0 asks the OS for a free port, which is read and then released so the host can
            // bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string baseUrl = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();

            Host = RunningHost.Start(baseUrl, appsFile, DataFolder);
            Http = new HttpClient { BaseAddress = new Uri(baseUrl + "chromabroadcaster/") };
        }

        public string Folder { get; }
        public string DataFolder { get; }
        public RunningHost Host { get; }
        public HttpClient Http { get; }

        public T Get<T>() where T : class => Host.Container.GetInstance<T>();

        public void Dispose()
        {
            Http.Dispose();
            Host.Dispose();
            // An IOException while deleting is ignored so cleanup never fails the test.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
