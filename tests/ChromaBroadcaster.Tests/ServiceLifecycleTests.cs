/*
 * The first test raises host events directly on the container's concrete classes: accounts, system
 * events, updates and the broadcaster device. It counts device 770 in the connected-device list
 * and reads the lighting manager's refresh list. The second shortens the manager's private data
 * timer by reflection, polls the data folder for the merged SDK usage file, and then saves through
 * the storage to check the merge and that an unchanged merge leaves the file alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ChromaBroadcasterLib.Common;
using Common.DeviceDetection;
using Common.Host;
using Common.Internal;
using Common.IxtelinCentral.Accounts;
using Common.IxtelinCentral.Updates;
using Common.LightingLib;
using Contract.Central;
using Contract.ChromaBroadcasterLib;
using Microsoft.Win32;
using Newtonsoft.Json;
using ServiceHost;
using Xunit;

namespace ChromaBroadcaster.Tests
{
    public class ServiceLifecycleTests
    {
        // S8: settings loads add the device once (not on CloudFailed); logout, suspend and the
        // module's uninstall remove it; Error refreshes the connected device's lighting.
        [Fact]
        public void HostEventsAddAndRemoveTheBroadcasterDevice()
        {
            using (var host = new ServiceTestHost())
            {
                var accounts = (Accounts)host.Get<IAccounts>();
                var device = (BroadcasterDevice)host.Get<IChromaBroadcasterDeviceDetection>();
                var connected = host.Get<IThreadSafeList<ConnectedDevice>>();
                var lighting = (LightingEffectsManager)host.Get<ILightingEffectsManager>();
                Func<int> count = () => connected.List.Count(d => d.Device.Product_ID == 770);

                // RunningHost's start has already loaded settings once, so this second Loaded must
                // not add another entry; the count stays 1.
                accounts.LoadUserSettings(UserSettingsChangedEnum.Loaded);
                Assert.Equal(1, count());

                device.ReportStatus(ChromaBroadcasterStatus.Success);
                Assert.Empty(lighting.Refreshed);
                // Success refreshes nothing; Error refreshes exactly one device, the connected
                // entry's own Device object, as Assert.Same checks by reference.
                device.ReportStatus(ChromaBroadcasterStatus.Error);
                Assert.Same(connected.List.Single().Device, lighting.Refreshed.Single());

                // Logout removes the entry and the detection then gives null; a CloudFailed load
                // afterwards must not bring it back.
                accounts.Logout();
                Assert.Equal(0, count());
                Assert.Null(device.GetChromaBroadcasterDevice());
                accounts.LoadUserSettings(UserSettingsChangedEnum.CloudFailed);
                Assert.Equal(0, count());

                accounts.LoadUserSettings(UserSettingsChangedEnum.Loaded);
                ((HostSystemEvents)host.Get<ISystemEvents>()).PowerChanged(PowerModes.Suspend);
                Assert.Equal(0, count());

                accounts.LoadUserSettings(UserSettingsChangedEnum.Loaded);
                var updates = (Updates)host.Get<IUpdates>();
                // A different name with false leaves the device in place; only the module's name
                // with true removes it.
                updates.Uninstalled("Ixtelin.ChromaBroadcaster", false);
                Assert.Equal(1, count());
                updates.Uninstalled("ixtelin.chromabroadcaster.module", true);
                Assert.Equal(0, count());
            }
        }

        // S9: the collection after settings load merges the broadcaster's app names and the SDK's
        // app titles, each once; an unchanged merge writes nothing, a new name is added.
        [Fact]
        public void SdkUsageDataIsMergedIntoTheMachineFile()
        {
            using (var host = new ServiceTestHost())
            {
                string file = Path.Combine(host.DataFolder, ChromaSDKData.FILENAME);
                // Reads the private _dataTimer field. If that field is renamed, GetField returns
                // null and this line throws.
                var timer = (System.Timers.Timer)typeof(ChromaBroadcasterManager)
                    .GetField("_dataTimer", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(host.Get<IChromaBroadcasterManager>());
                // An interval of 1 ms makes the collection run almost at once.
                timer.Interval = 1; // the hour after settings load, not waited

                ChromaSDKData data = null;
                // Polls for up to 100 tries of 100 ms, about ten seconds. IOException is swallowed
                // because the file may be missing or still being written; if it never appears,
                // data stays null and the next assert fails.
                for (int i = 0; i < 100 && data == null; i++)
                {
                    Thread.Sleep(100);
                    try { data = JsonConvert.DeserializeObject<ChromaSDKData>(File.ReadAllText(file)); } catch (IOException) { }
                }
                Assert.Equal(new[] { "Alpha", "Beta" }, data.ChromaBroadcasterApps);
                Assert.Equal(new[] { "Alpha", "Beta" }, data.ChromaSDKApps);
                // Reading the file again must give a ChromaSDKData equal to the first one, with
                // the same hash, so the set keeps one entry.
                Assert.Single(new HashSet<ChromaSDKData> { data, JsonConvert.DeserializeObject<ChromaSDKData>(File.ReadAllText(file)) });

                var storage = host.Get<IChromaBroadcasterStorage>();
                var old = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // The old write time is the marker: saving only names already in the file must
                // leave it unchanged, proving nothing was written.
                File.SetLastWriteTimeUtc(file, old);
                Assert.True(storage.Save(new ChromaSDKData { ChromaBroadcasterApps = { "Beta" }, ChromaSDKApps = { "Alpha" } }));
                Assert.Equal(old, File.GetLastWriteTimeUtc(file));

                // Gamma is new, so this save writes the merge: the SDK apps become Alpha, Beta,
                // Gamma, and the broadcaster apps keep Alpha and Beta even though this save listed
                // none.
                Assert.True(storage.Save(new ChromaSDKData { ChromaSDKApps = { "Gamma", "Alpha" } }));
                data = JsonConvert.DeserializeObject<ChromaSDKData>(File.ReadAllText(file));
                Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, data.ChromaSDKApps);
                Assert.Equal(new[] { "Alpha", "Beta" }, data.ChromaBroadcasterApps);
            }
        }
    }
}
