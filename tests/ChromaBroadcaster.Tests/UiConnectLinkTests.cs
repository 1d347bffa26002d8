/*
 * Checks that the Chroma Connect view model's supported-devices command hands its process launcher
 * exactly the ChromaConnectUrl from the Urls.json beside the view model's assembly. A launcher
 * stub records the string instead of starting a process. A stub acting as both client and hub lets
 * the view model be built with no running service.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ChromaBroadcaster.ViewModelLib;
using ChromaConnect.Common;
using Contract.ChromaBroadcasterLib;
using Ixtelin.Synapse3.Common.Interfaces;
using Newtonsoft.Json;
using Xunit;

namespace ChromaBroadcaster.Tests
{
    public class UiConnectLinkTests
    {
        /// <summary>
        /// Records the argument and returns null in place of a started process.
        /// </summary>
        private sealed class Launcher : ChromaConnectCommon.IProcessLauncher
        {
            public string Started;

            public Process Start(string info)
            {
                Started = info;
                return null;
            }
        }

        /// <summary>
        /// Returns a default-constructed broadcaster, answers false to every change and status
        /// query, and never raises the status event.
        /// </summary>
        private sealed class NoApps : IChromaBroadcasterClient, IChromaBroadcasterHub
        {
            public event Action<ChromaBroadcasterStatus> OnChromaBroadcasterStatusChanged;
            public Task Start() => Task.CompletedTask;
            public Contract.ChromaBroadcasterLib.ChromaBroadcaster GetChromaBroadcaster() => new Contract.ChromaBroadcasterLib.ChromaBroadcaster();
            public Task<bool> SetChromaBroadcasterGlobalEnabledAsync(bool state) => Task.FromResult(false);
            public bool SetChromaBroadcasterApp(ChromaBroadcasterApp app) => false;
            public Task<bool> GetBroadcastingStatus(string appName) => Task.FromResult(false);
            public void Dispose() { }
        }

        // U2: the help tooltip's link opens the supported-devices address that Urls.json, shipped beside the assemblies, holds.
        [Fact]
        public void SupportedDevicesLinkOpensTheShippedUrl()
        {
            string folder = Path.GetDirectoryName(typeof(ChromaConnectViewModel).Assembly.Location);
            string expected = JsonConvert.DeserializeObject<Urls>(File.ReadAllText(Path.Combine(folder, "Urls.json"))).ChromaConnectUrl;
            var launcher = new Launcher();
            var service = new NoApps();

            var vm = new ChromaConnectViewModel(new SynchronizationContext(), new Logger(), launcher, service, service);
            vm.OpenSupportedDevicesCommand.Execute(null);

            // Checking the scheme first keeps the equality below from passing when the address is
            // empty or missing on both sides.
            Assert.StartsWith("https://", expected);
            Assert.Equal(expected, launcher.Started);
        }
    }
}
