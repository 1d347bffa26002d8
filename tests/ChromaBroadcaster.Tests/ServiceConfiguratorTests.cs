/*
 * Each test drives the one BaseConfigurator in a fresh ServiceTestHost's container through
 * DoCommand for device 770. It then checks the host's resolvers: the profile resolver's count and
 * active profile, the data resolvers' stored items, and the device resolvers' Sent lists. Run
 * returns the command, so a test reads Result or Item from it after the call.
 */
using System;
using System.Linq;
using Common.Configurator;
using Common.Internal;
using Common.ProfileLib;
using Contract.Common;
using Contract.Feature.Mode;
using Contract.LedBrightnessRegionLib;
using Contract.LedPowerSettingsLib;
using Contract.LedPowerStateLib;
using Contract.UISettingsLib;
using ServiceHost;
using Xunit;

namespace ChromaBroadcaster.Tests
{
    // S10: the configurator routes each feature through DoCommand to the stored data and the device.
    public class ServiceConfiguratorTests
    {
        /// <summary>
        /// The Product_ID here and the 770 passed to each command in Run have to match, because the
        /// profile resolver keeps profiles per Product_ID.
        /// </summary>
        private static readonly Device Broadcaster = new Device { Product_ID = 770 };

        /// <summary>
        /// Single fails the test unless exactly one BaseConfigurator is registered. The
        /// Assert.Equal needs the return value to agree with Error: true with an error set, or
        /// false with none, fails. Exceptions from DoCommand are not caught here, which the last
        /// test relies on.
        /// </summary>
        private static ConfiguratorCommand<T> Run<T>(ServiceTestHost host, FeatureOperation operation, T item)
        {
            var command = new ConfiguratorCommand<T>(770, operation, item);
            Assert.Equal(command.Error == null, host.Host.Container.GetAllInstances<BaseConfigurator>().Single().DoCommand(command));
            return command;
        }

        /// <summary>
        /// Requires exactly one registration of T; the casts in the tests then expect that instance
        /// to be the concrete resolver class.
        /// </summary>
        private static T Only<T>(ServiceTestHost host) where T : class => host.Host.Container.GetAllInstances<T>().Single();

        /// <summary>
        /// Only Device is set, so the Guid is empty, which the profile resolver's Get treats as a
        /// request for the device's active profile.
        /// </summary>
        private static Profile Active(ServiceTestHost host) => Run(host, FeatureOperation.Get, new Profile { Device = Broadcaster }).Item;

        [Fact]
        public void DefaultModeCreatesAndActivatesAProfile_PlaybackGoesToTheDevice()
        {
            using (var host = new ServiceTestHost())
            {
                // Taken before the mode sets so its Sent list collects every region those sets
                // push to the device.
                var regionsSent = (DeviceFeatureResolver<LedBrightnessRegion>)Only<IDeviceFeatureResolver<LedBrightnessRegion>>(host);
                // The first DEFAULT set has no profile to use and creates one; the second must
                // reuse it, since the count that follows has to be 1.
                Assert.True(Run(host, FeatureOperation.Set, new FeatureMode { Device = Broadcaster, Mode = (uint)MODE.DEFAULT }).Result);
                Assert.True(Run(host, FeatureOperation.Set, new FeatureMode { Device = Broadcaster, Mode = (uint)MODE.DEFAULT }).Result);

                int count = 0;
                Only<IDataProfileResolver>(host).Count(Broadcaster, ref count);
                Assert.Equal(1, count);
                Profile active = Active(host);
                // Three regions in id order for each of the two DEFAULT sets; each carries the
                // active profile's Guid.
                Assert.Equal(new uint[] { 1, 2, 3, 1, 2, 3 }, regionsSent.Sent.Select(r => r.RegionId));
                Assert.All(regionsSent.Sent, r => Assert.Equal(active.Guid, r.Profile.Guid));

                Run(host, FeatureOperation.Set, new FeatureMode { Device = Broadcaster, Mode = (uint)MODE.PLAYBACK_DRIVER });
                // Single shows that the DEFAULT sets sent no mode to the device and that only the
                // PLAYBACK_DRIVER set did.
                Assert.Equal((uint)MODE.PLAYBACK_DRIVER, ((DeviceFeatureResolver<FeatureMode>)Only<IDeviceFeatureResolver<FeatureMode>>(host)).Sent.Single().Mode);
            }
        }

        [Fact]
        public void ProfilesAddDuplicateDeleteAndRename()
        {
            using (var host = new ServiceTestHost())
            {
                // Adding a profile also creates its per-profile data, three brightness regions and
                // one power settings item, as the next two counts show.
                Profile one = Run(host, FeatureOperation.Add, new Profile { Device = Broadcaster, Name = "One" }).Item;
                var regions = (DataFeatureResolver<LedBrightnessRegion>)Only<IDataFeatureResolver<LedBrightnessRegion>>(host);
                Assert.Equal(3, regions.Count);
                Assert.Equal(1, ((DataFeatureResolver<LedPowerSettings>)Only<IDataFeatureResolver<LedPowerSettings>>(host)).Count);

                Run(host, FeatureOperation.Set, new LedPowerSettings { Profile = one, IdleTimeout = 300 });
                Run(host, FeatureOperation.Set, new LedBrightnessRegion { Profile = one, RegionId = 2, Brightness = 40 });
                // Duplicate copies one's stored power settings and region 2 brightness under the
                // new Guid, which the Gets keyed on two then read back.
                Profile two = Run(host, FeatureOperation.Duplicate, one).Item;
                Assert.NotEqual(one.Guid, two.Guid);
                Assert.Equal(300u, Run(host, FeatureOperation.Get, new LedPowerSettings { Profile = two }).Item.IdleTimeout);
                Assert.Equal(40u, Run(host, FeatureOperation.Get, new LedBrightnessRegion { Profile = two, RegionId = 2 }).Item.Brightness);

                // Setting a profile makes it active; after the active one is deleted, the active
                // profile is one again.
                Run(host, FeatureOperation.Set, two);
                Assert.Equal(two.Guid, Active(host).Guid);
                Run(host, FeatureOperation.Delete, two);
                Assert.Equal(one.Guid, Active(host).Guid);

                one.Name = "Renamed";
                // Rename changes only the name; one stays active, so Active shows the new name.
                Run(host, FeatureOperation.Rename, one);
                Assert.Equal("Renamed", Active(host).Name);
            }
        }

        [Fact]
        public void DeviceAndStoredFeatures_UnimplementedThrows()
        {
            using (var host = new ServiceTestHost())
            {
                // A device-only feature: Set sends it to the device resolver, and the one item
                // sent keeps On false.
                Run(host, FeatureOperation.Set, new LedPowerState { Device = Broadcaster, On = false });
                Assert.False(((DeviceFeatureResolver<LedPowerState>)Only<IDeviceFeatureResolver<LedPowerState>>(host)).Sent.Single().On);

                Profile profile = Run(host, FeatureOperation.Add, new Profile { Device = Broadcaster }).Item;
                // A region Set both reaches the device and is stored, so a later Get for the same
                // profile and region returns 40.
                Run(host, FeatureOperation.Set, new LedBrightnessRegion { Profile = profile, RegionId = 2, Brightness = 40 });
                Assert.Equal(40u, ((DeviceFeatureResolver<LedBrightnessRegion>)Only<IDeviceFeatureResolver<LedBrightnessRegion>>(host)).Sent.Last().Brightness);
                Assert.Equal(40u, Run(host, FeatureOperation.Get, new LedBrightnessRegion { Profile = profile, RegionId = 2 }).Item.Brightness);

                // UISettings are kept per profile only; Add followed by Get returns the same text.
                Run(host, FeatureOperation.Add, new UISettings { Profile = profile, Settings = "grid" });
                Assert.Equal("grid", Run(host, FeatureOperation.Get, new UISettings { Profile = profile }).Item.Settings);

                // Add is not supported for LedPowerState, so DoCommand throws, and the exception
                // passes through Run to Assert.Throws.
                Assert.Throws<NotImplementedException>(() => Run(host, FeatureOperation.Add, new LedPowerState { Device = Broadcaster }));
            }
        }
    }
}
