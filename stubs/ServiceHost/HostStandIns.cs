// Stand-in for the host service's own services: logger, device detection, storage writers, accounts, updates, system events, lighting effects, Chroma SDK, configurator manager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.ChromaSDKLib;
using Common.Configurator;
using Common.DeviceDetection;
using Common.Host;
using Common.Internal;
using Common.IxtelinCentral.Accounts;
using Common.IxtelinCentral.Updates;
using Common.LightingLib;
using Common.Storage;
using Contract.Central;
using Contract.ChromaBroadcasterLib;
using Contract.ChromaSDKLib;
using Contract.Common;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace ServiceHost
{
    public class ConsoleLogger : ITextLogger
    {
        public void Debug(string format, params object[] args) { Write("DEBUG", format, args); }
        public void Info(string format, params object[] args) { Write("INFO", format, args); }
        public void Warn(string format, params object[] args) { Write("WARN", format, args); }
        public void Error(string format, params object[] args) { Write("ERROR", format, args); }

        private static void Write(string level, string format, object[] args)
        {
            Console.WriteLine("{0:HH:mm:ss.fff} {1} {2}", DateTime.Now, level, args.Length == 0 ? format : string.Format(format, args));
        }
    }

    public class ConnectedDeviceList : ThreadSafeList<ConnectedDevice>
    {
        public ConnectedDeviceList(ITextLogger logger) : base(logger) { }

        protected override string Name => "ConnectedDevices";
    }

    /// <summary>
    /// Adds and removes connected devices in the list the modules read.
    /// </summary>
    public class DeviceDetection : IDeviceDetection
    {
        private readonly IThreadSafeList<ConnectedDevice> _devices;

        public DeviceDetection(IThreadSafeList<ConnectedDevice> devices)
        {
            _devices = devices;
        }

        public void DeviceAddedNative(uint productId, uint editionId, long handle)
        {
            _devices.Add(new ConnectedDevice { Device = new Device { Product_ID = productId, Edition_ID = editionId, Vendor_ID = Constants.IXTELIN_VID, Handle = handle } });
        }

        public void DeviceRemovedNative(uint productId, uint editionId, long handle)
        {
            foreach (ConnectedDevice device in _devices.List.Where(d => d.Device.Handle == handle))
                _devices.Remove(device);
        }
    }

    /// <summary>
    /// JSON files below the paths it is given.
    /// </summary>
    public class JsonServerWriter : IServerWriter
    {
        public bool Read<T>(string path, string file, ref T data)
        {
            string name = Path.Combine(path, file);
            if (!File.Exists(name))
                return false;
            data = JsonConvert.DeserializeObject<T>(File.ReadAllText(name));
            return true;
        }

        public bool Write<T>(string path, string file, T data)
        {
            Directory.CreateDirectory(path);
            File.WriteAllText(Path.Combine(path, file), JsonConvert.SerializeObject(data, Formatting.Indented));
            return true;
        }

        public bool DeleteFolder(string path)
        {
            if (!Directory.Exists(path))
                return false;
            Directory.Delete(path, true);
            return true;
        }
    }

    public class LocalWriter : ILocalWriter { }

    public class ConfiguratorManager : IConfiguratorManager { }

    /// <summary>
    /// Signed in once settings have loaded, until logout.
    /// </summary>
    public class Accounts : IAccounts
    {
        private bool _loggedIn;

        public event Action<UserSettingsChangedEnum> OnPostLoadUserSettings;
        public event Action<LogoutAccountsEventArgs> PostLogoutComplete;

        public bool IsLoggedInUser(bool refresh) => _loggedIn;

        public void LoadUserSettings(UserSettingsChangedEnum status)
        {
            _loggedIn = true;
            OnPostLoadUserSettings?.Invoke(status);
        }

        public void Logout()
        {
            _loggedIn = false;
            PostLogoutComplete?.Invoke(new LogoutAccountsEventArgs());
        }
    }

    public class Updates : IUpdates
    {
        public event Action<InstallEventArgs> OnUninstallationCompleted;

        public void Uninstalled(string name, bool result)
        {
            OnUninstallationCompleted?.Invoke(new InstallEventArgs { Name = name, Result = result });
        }
    }

    public class HostSystemEvents : ISystemEvents
    {
        public event Action<PowerModes> OnPostPowerStatusChangedEvent;

        public void PowerChanged(PowerModes mode)
        {
            OnPostPowerStatusChangedEvent?.Invoke(mode);
        }
    }

    /// <summary>
    /// Logs and keeps each device whose lighting is refreshed.
    /// </summary>
    public class LightingEffectsManager : ILightingEffectsManager
    {
        private readonly ITextLogger _logger;

        public LightingEffectsManager(ITextLogger logger)
        {
            _logger = logger;
        }

        public List<Device> Refreshed { get; } = new List<Device>();

        public void RefreshLightingEffects(Device device)
        {
            _logger.Info("Lighting effects refreshed for {0}", device);
            lock (Refreshed) Refreshed.Add(device);
        }
    }

    /// <summary>
    /// The SDK's apps: each app of the apps file by its name.
    /// </summary>
    public class ChromaSDKManager : IChromaSDKManager
    {
        private readonly string _appsFile;

        public ChromaSDKManager(string appsFile)
        {
            _appsFile = appsFile;
        }

        /// <summary>
        /// Null when the apps file cannot be read.
        /// </summary>
        public ChromaSDK GetChromaSDK()
        {
            try
            {
                List<ChromaBroadcasterApp> apps = JsonConvert.DeserializeObject<List<ChromaBroadcasterApp>>(File.ReadAllText(_appsFile));
                return new ChromaSDK { ChromaApplications = apps.Select(a => new ChromaApplication { Title = a.Name }).ToList() };
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
