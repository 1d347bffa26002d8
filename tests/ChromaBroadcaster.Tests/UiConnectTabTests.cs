/*
 * Drives the main view model's Chroma Connect tab against a real service host reached over HTTP,
 * with the service address passed through an environment variable that each test sets and clears.
 * One test walks the tab through listing, toggling, a status-driven reload and a rebuild after
 * unload. The other runs two loads at once, one on a worker and one on a single-threaded
 * synchronization context, and checks both finish without errors. Changes land asynchronously, so
 * results are polled with a bounded wait.
 */
using System;
using System.Collections.Concurrent;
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
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, which matters because each test sets
    /// the process-wide service address variable.
    /// </summary>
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
            // gamma.exe is not written yet, so the first listing holds only Alpha and Beta;
            // creating it later lets the status report add Gamma.
            string alpha = Path.Combine(folder, "alpha.exe"), beta = Path.Combine(folder, "beta.exe"), gamma = Path.Combine(folder, "gamma.exe");
            File.WriteAllText(alpha, "");
            File.WriteAllText(beta, "");
            string apps = "[{\"Name\":\"Alpha\",\"ID\":1,\"Path\":" + Json(alpha) + ",\"IsBroadcasting\":true,\"State\":1}," +
                          "{\"Name\":\"Beta\",\"ID\":2,\"Path\":" + Json(beta) + ",\"State\":0}," +
                          "{\"Name\":\"Gamma\",\"ID\":3,\"Path\":" + Json(gamma) + ",\"State\":1}]";
            using (var host = new ServiceTestHost(apps))
            {
                // Points the view model at the test host's root address; Uri with "/" drops the
                // chromabroadcaster path.
                Environment.SetEnvironmentVariable(ServiceAddress.Setting, new Uri(host.Http.BaseAddress, "/").ToString());
                var vm = new ChromabroadcasterViewModel(new SynchronizationContext());
                try
                {
                    vm.SelectedTabIndex = 1;
                    var tab = vm.ChromaConnectDataContext;
                    Assert.Equal(new uint[] { 1, 2 }, tab.AppList.Select(a => a.Id));
                    // IsEnabled mirrors each app's State: Alpha's 1 gives true, Beta's 0 gives
                    // false.
                    Assert.Equal(new[] { true, false }, tab.AppList.Select(a => a.IsEnabled));
                    Assert.True(tab.IsChromaBroadcasterEnabled);
                    Assert.True(await Until(() => tab.AppList[0].IsAppBroadcasting));
                    Assert.False(tab.AppList[1].IsAppBroadcasting);
                    // Clearing the flag locally and then awaiting OnLoad shows that a fresh load
                    // reads Alpha's broadcasting status back from the service.
                    tab.AppList[0].IsAppBroadcasting = false;
                    await tab.OnLoad(); // completes once every app's status is read
                    Assert.True(tab.AppList[0].IsAppBroadcasting);

                    tab.IsChromaBroadcasterEnabled = false;
                    tab.ChromaConnectStateChangedCommand.Execute(null);
                    // Get reads the device state back through a fresh client, confirming the
                    // global toggle reached the service.
                    Assert.True(await Until(() => Get().State == 0));

                    tab.AppList[1].IsEnabled = true;
                    tab.ChromaConnectAppStateChangedCommand.Execute(2u);
                    Assert.True(await Until(() => Get().Apps.Single(a => a.ID == 2).State == (uint)APP_STATE.STREAMING));

                    // Switching tabs without an unload keeps the same tab view model.
                    vm.SelectedTabIndex = 0;
                    vm.SelectedTabIndex = 1;
                    Assert.Same(tab, vm.ChromaConnectDataContext);

                    // The hub client is a shared instance; starting it connects to the host so the
                    // device status report below reaches the tab.
                    await ChromaBroadcasterHubClient.Instance().Start();
                    // With gamma.exe now present, the host's device reports a new app launch,
                    // which should make the tab reload and list Gamma.
                    File.WriteAllText(gamma, "");
                    ((ServiceHost.BroadcasterDevice)host.Get<IChromaBroadcasterDeviceDetection>()).ReportStatus(ChromaBroadcasterStatus.NEW_APP_LAUNCHED);
                    Assert.True(await Until(() => tab.AppList.ToArray().Any(a => a.Id == 3)));

                    // The page unloads (MainControl resets the tab, then runs UnLoadedCommand) and loads again.
                    vm.SelectedTabIndex = -1;
                    vm.UnLoadedCommand.Execute(null);
                    vm.SelectedTabIndex = 0;
                    vm.SelectedTabIndex = 1;
                    var reloaded = vm.ChromaConnectDataContext;
                    // After the unload a new tab view model is built and lists all three apps;
                    // OrderBy keeps the check independent of load order.
                    Assert.NotSame(tab, reloaded);
                    Assert.Equal(new uint[] { 1, 2, 3 }, reloaded.AppList.Select(a => a.Id).OrderBy(id => id));
                    reloaded.AppList.Single(a => a.Id == 2).IsEnabled = false;
                    reloaded.ChromaConnectAppStateChangedCommand.Execute(2u);
                    // Disabling Beta from the rebuilt tab reaches the device, showing the new view
                    // model talks to the service.
                    Assert.True(await Until(() => Get().Apps.Single(a => a.ID == 2).State == (uint)APP_STATE.DISABLED));
                }
                finally
                {
                    // Unloading, stopping the shared hub client and clearing the address run even
                    // on failure, so the next test starts clean.
                    vm.UnLoadedCommand.Execute(null);
                    ChromaBroadcasterHubClient.Instance().Stop();
                    Environment.SetEnvironmentVariable(ServiceAddress.Setting, null);
                    Directory.Delete(folder, true);
                }
            }
        }

        // U2: a hub status change loads on a worker thread while the UI thread loads too; both finish.
        [Fact]
        public async Task LoadsOnAWorkerAndTheUiThreadAtOnce()
        {
            using (var host = new ServiceTestHost())
            using (var ui = new UiThread())
            {
                Environment.SetEnvironmentVariable(ServiceAddress.Setting, new Uri(host.Http.BaseAddress, "/").ToString());
                var vm = new ChromabroadcasterViewModel(ui);
                try
                {
                    vm.SelectedTabIndex = 1;
                    var tab = vm.ChromaConnectDataContext;
                    var uiLoaded = new TaskCompletionSource<bool>();
                    Task workerLoad = null;
                    // Runs on the UI thread: it starts a worker load, waits up to ten seconds
                    // until that load blocks in a Send to this thread, then loads here while the
                    // worker still waits, so the two loads overlap.
                    ui.Post(_ =>
                    {
                        ui.SendWaiting.Reset();
                        workerLoad = Task.Run(() => tab.OnLoad());
                        ui.SendWaiting.Wait(10000); // the worker's load now waits for the UI thread
                        // Not awaited: the UI-thread load starts inline before the worker's queued
                        // Send can run, which happens only after this action returns.
                        tab.OnLoad();
                        uiLoaded.SetResult(true);
                    }, null);
                    // Both completing shows neither load deadlocks; Errors holds any exception
                    // thrown by actions run on the UI thread.
                    Assert.True(await Until(() => uiLoaded.Task.IsCompleted && workerLoad.IsCompleted));
                    Assert.Empty(ui.Errors);
                }
                finally
                {
                    vm.UnLoadedCommand.Execute(null);
                    ChromaBroadcasterHubClient.Instance().Stop();
                    Environment.SetEnvironmentVariable(ServiceAddress.Setting, null);
                }
            }
        }

        /// <summary>
        /// A UI thread: runs what is posted or sent to it one at a time; a Send from that thread
        /// runs at once.
        /// </summary>
        private sealed class UiThread : SynchronizationContext, IDisposable
        {
            /// <summary>
            /// Actions run in order on the one thread; CompleteAdding in Dispose ends the loop once
            /// queued actions drain.
            /// </summary>
            private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
            private readonly Thread thread;
            /// <summary>
            /// Set whenever a Send from another thread has queued its action, telling the test that
            /// a caller is now blocked on the UI thread.
            /// </summary>
            public readonly ManualResetEventSlim SendWaiting = new ManualResetEventSlim();
            public readonly ConcurrentQueue<Exception> Errors = new ConcurrentQueue<Exception>();

            public UiThread()
            {
                thread = new Thread(() =>
                {
                    // Installing this context on its own thread makes awaits inside posted actions
                    // resume on it.
                    SetSynchronizationContext(this);
                    foreach (Action action in queue.GetConsumingEnumerable())
                    {
                        // Exceptions are collected instead of ending the loop, so later actions
                        // still run.
                        try { action(); } catch (Exception ex) { Errors.Enqueue(ex); }
                    }
                }) { IsBackground = true };
                thread.Start();
            }

            public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                // A Send from the UI thread runs inline; queuing it would make the thread wait on
                // itself forever.
                if (Thread.CurrentThread == thread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    // done is set in finally so the sender is released even if the callback
                    // throws.
                    queue.Add(() => { try { d(state); } finally { done.Set(); } });
                    SendWaiting.Set();
                    done.Wait();
                }
            }

            /// <summary>
            /// The thread is a background thread, so it does not keep the process alive if the loop
            /// is still waiting.
            /// </summary>
            public void Dispose() => queue.CompleteAdding();
        }

        private static string Json(string s) => Newtonsoft.Json.JsonConvert.SerializeObject(s);

        /// <summary>
        /// Opens a new client for each call and reads the device's current state from the service.
        /// </summary>
        private static Contract.ChromaBroadcasterLib.ChromaBroadcaster Get()
        {
            using (var client = new ChromaBroadcasterClient())
                return client.GetChromaBroadcaster();
        }

        /// <summary>
        /// Polls up to 150 times at 100 ms, about 15 seconds, then returns the condition's final
        /// value, so a timeout shows up as a failed assertion.
        /// </summary>
        private static async Task<bool> Until(Func<bool> condition)
        {
            for (int i = 0; i < 150 && !condition(); i++)
                await Task.Delay(100);
            return condition();
        }
    }
}
