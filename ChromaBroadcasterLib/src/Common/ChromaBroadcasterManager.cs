/*
 * Connects the Chroma Broadcaster device to the host's account, update, power and device-tracking
 * events. The subscriptions made in the constructor drive everything. A settings load starts
 * broadcaster detection, reports the broadcaster device as added and arms a one-shot timer. Logout
 * or suspend reports the device removed and stops detection, a successful uninstall whose name
 * mentions the broadcaster removes it, and an Error status refreshes its lighting effects. When
 * the timer fires for a logged-in user, the distinct broadcaster and SDK app names are saved to
 * storage.
 */
using System;
using System.Linq;
using Common.IxtelinCentral.Accounts;
using Common.IxtelinCentral.Updates;
using Common.DeviceDetection;
using Common.Host;
using Common.Internal;
using Contract.ChromaBroadcasterLib;
using Common.Configurator;
using System.Timers;
using System.Diagnostics;
using Microsoft.Win32;
using Common.ChromaSDKLib;

namespace ChromaBroadcasterLib.Common
{
    public class ChromaBroadcasterManager : IChromaBroadcasterManager, IChromaBroadcasterSettingsManager
    {
        #region Data

        private readonly ITextLogger _logger;
        private readonly IAccounts _accounts;
        private readonly IUpdates _updates;
        private readonly IDeviceDetection _deviceDetection;
        private readonly IConfiguratorManager _configManager;
        private readonly ISystemEvents _systemEvents;
        private readonly IChromaBroadcasterDeviceDetection _chromaDeviceDetection;
        /// <summary>
        /// Shared list of connected devices; add, remove and refresh look up the broadcaster here
        /// by its handle.
        /// </summary>
        private readonly IThreadSafeList<ConnectedDevice> _connectedDevices;
        private readonly global::Common.LightingLib.ILightingEffectsManager _lightingEffectsManager;
        private readonly IChromaSDKManager _chromaSDKManager;
        private readonly IChromaBroadcasterStorage _dataStorage;
        /// <summary>
        /// One-shot timer that triggers app-name collection; it is created here but only started
        /// from OnPostLoadUserSettings.
        /// </summary>
        private Timer _dataTimer;

        #endregion
        #region Ctor/Dtor
        public ChromaBroadcasterManager(
            ITextLogger logger,
            IAccounts accounts, 
            IUpdates updates,
            IDeviceDetection deviceDetection,
            IConfiguratorManager configManager,
            ISystemEvents systemEvents,
            IChromaBroadcasterDeviceDetection chromaDeviceDetection,
            global::Common.LightingLib.ILightingEffectsManager lightingEffectsManager,
            IChromaSDKManager chromaSDKManager,
            IChromaBroadcasterStorage dataStorage,
            IThreadSafeList<ConnectedDevice> connectedDevices)
        {
            _logger = logger;
            _accounts = accounts;
            _updates = updates;
            _deviceDetection = deviceDetection;
            _configManager = configManager;
            _chromaDeviceDetection = chromaDeviceDetection;
            _lightingEffectsManager = lightingEffectsManager;
            _connectedDevices = connectedDevices;
            _systemEvents = systemEvents;
            _chromaSDKManager = chromaSDKManager;
            _dataStorage = dataStorage;

            // Handlers are attached for the manager's lifetime; none are detached in this class.
            _accounts.OnPostLoadUserSettings += OnPostLoadUserSettings;
            _accounts.PostLogoutComplete += PostLogoutComplete;

            _updates.OnUninstallationCompleted += OnUninstallationCompleted;

            _chromaDeviceDetection.ChromaBroadcasterStatusChanged += ChromaBroadcasterStatusChanged;

            _systemEvents.OnPostPowerStatusChangedEvent += OnPostPowerStatusChangedEvent;

            _dataTimer = new Timer();
            // 60 * 60 * 1000 = 3,600,000 ms, so collection runs one hour after the timer is
            // started.
            _dataTimer.Interval = 60 * 60 * 1000; // every 60 minutes;
            // Fires once per Start; OnPostLoadUserSettings restarts it, so each settings load
            // schedules a single collection.
            _dataTimer.AutoReset = false; // one time collection
            _dataTimer.Elapsed += new ElapsedEventHandler(Elapsed);
        }
        #endregion
        #region Private Functions

        /// <summary>
        /// Raised on a thread pool thread because no synchronizing object is set. Each guard below
        /// returns silently, so nothing is saved when the user is logged out, the broadcaster query
        /// fails or either app list is missing.
        /// </summary>
        private void Elapsed(object sender, ElapsedEventArgs e)
        {
            _logger.Debug($"ChromaSDKData collection start.");

            // skip data collection because the user has not log in.
            if (_accounts?.IsLoggedInUser(false) == false)
            {
                return;
            }

            _logger.Debug($"ChromaSDKData GetChromaBroadcaster start.");

            // collect the broadcaster apps
            ChromaBroadcaster chromaBroadcaster;
            if (!_chromaDeviceDetection.GetChromaBroadcaster(out chromaBroadcaster) || chromaBroadcaster == null || chromaBroadcaster.Apps == null)
            {
                return;
            }

            _logger.Debug($"ChromaSDKData GetChromaSDK start");

            // collect the sdk apps
            Contract.ChromaSDKLib.ChromaSDK chromaSDK = _chromaSDKManager.GetChromaSDK();
            if (chromaSDK == null || chromaSDK.ChromaApplications == null)
            {
                return;
            }

            // build the data model for data
            ChromaSDKData chromaSDKData = new ChromaSDKData();
            // Distinct drops repeated names, e.g. apps named A, A and B are stored as A and B.
            chromaSDKData.ChromaBroadcasterApps.AddRange(chromaBroadcaster.Apps.Select(item=>item.Name).Distinct());
            chromaSDKData.ChromaSDKApps.AddRange(chromaSDK.ChromaApplications.Select(item => item.Title).Distinct());

            // The logged counts are taken before Distinct, so they can exceed the stored name
            // counts.
            _logger.Debug($"ChromaSDKData Save start. broadcasterapps {chromaBroadcaster.Apps.Count} sdkapps {chromaSDK.ChromaApplications.Count}");

            // save the apps into the data file
            if (!_dataStorage.Save(chromaSDKData))
            {
                _logger.Error($"ChromaSDKData save failed.");
            }

            _logger.Debug($"ChromaSDKData collection end.");
        }

        #endregion
        #region Private Event Handlers

        private void OnPostLoadUserSettings(Contract.Central.UserSettingsChangedEnum status)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            // A CloudFailed load skips the detection start and the manual add but still rearms the
            // timer below.
            if (status != Contract.Central.UserSettingsChangedEnum.CloudFailed)
            {
                _chromaDeviceDetection?.Start();

                /// with the ChromaBroadcaster, we somehow needed to add the device manually
                /// this is because if the device is present, then when detection starts it never gets added
                /// we need to add it manually so the UI will recognize this as active.
                AddChromaBroadcasterDevice();
            }

            // Stop then Start restarts the hour-long countdown, so repeated settings loads push
            // the collection back instead of stacking runs.
            _dataTimer.Stop();
            _dataTimer.Start();

            stopwatch.Stop();
            _logger.Debug($"ChromaBroadcasterManager: OnPostLoadUserSettings took {stopwatch.ElapsedMilliseconds} ms.");
        }

        private void PostLogoutComplete(LogoutAccountsEventArgs args)
        {
            DisconnectChromaBroadcaster();
        }

        /// <summary>
        /// Removes the device first, then stops detection; shared by the logout and suspend
        /// handlers.
        /// </summary>
        private void DisconnectChromaBroadcaster()
        {
            _logger.Debug("DisconnectChromaBroadcaster: Stopping philips hue device detection");

            RemoveChromaBroadcasterDevice();

            _chromaDeviceDetection?.Stop();
        }

        private void OnUninstallationCompleted(InstallEventArgs args)
        {
            // Failed uninstalls are ignored; otherwise the name is uppercased before matching, so
            // "chromabroadcaster-plugin" becomes "CHROMABROADCASTER-PLUGIN" and matches.
            if (args.Result.Equals(false))
            {
                return;
            }
            else if (args.Name.ToUpper().Contains("CHROMABROADCASTER"))
            {
                RemoveChromaBroadcasterModule();
            }
        }

        private void ChromaBroadcasterStatusChanged(ChromaBroadcasterStatus status)
        {
            // Only Error triggers a lighting refresh; the listed statuses and any others fall
            // through with no action.
            switch (status)
            {
                case ChromaBroadcasterStatus.Success:
                case ChromaBroadcasterStatus.SdkAppDisconnected:
                case ChromaBroadcasterStatus.BlockedIpAppDisconnected:
                case ChromaBroadcasterStatus.WaitingForCheckInComplete:
                    break;
                case ChromaBroadcasterStatus.Error:
                    {
                        RefreshChromaBroadcasterSettings();
                    }
                    break;
            }
        }

        private void OnPostPowerStatusChangedEvent(PowerModes powerStatus)
        {
            // Only Suspend disconnects; every other power mode is ignored here.
            if (powerStatus == PowerModes.Suspend)
            {
                DisconnectChromaBroadcaster();
            }
        }

        #endregion
        #region IChromaBroadcaster Functions

        /// <summary>
        /// Reports the broadcaster to device detection only when its handle is not yet in the
        /// connected list, so a device already connected is not added again.
        /// </summary>
        public void AddChromaBroadcasterDevice()
        {
            Contract.Common.Device device = this._chromaDeviceDetection?.GetChromaBroadcasterDevice();

            if (device != null && !this._connectedDevices.List.Any(x => x.Device.Handle.Equals(device.Handle)))
            {
                this._deviceDetection?.DeviceAddedNative(device.Product_ID, device.Edition_ID, device.Handle);
            }
        }

        /// <summary>
        /// Mirror of the add: removal is reported only when the broadcaster's handle is currently
        /// in the connected list.
        /// </summary>
        public void RemoveChromaBroadcasterDevice()
        {
            Contract.Common.Device device = this._chromaDeviceDetection?.GetChromaBroadcasterDevice();

            if (device != null && this._connectedDevices.List.Any(x => x.Device.Handle == device.Handle))
            {
                this._deviceDetection?.DeviceRemovedNative(device.Product_ID, device.Edition_ID, device.Handle);
            }
        }

        /// <summary>
        /// Used after uninstall; any exception from the removal is logged by message and swallowed
        /// so the uninstall handler does not throw.
        /// </summary>
        public void RemoveChromaBroadcasterModule()
        {
            try
            {
                this.RemoveChromaBroadcasterDevice();
            }
            catch (Exception ex)
            {
                this._logger.Error($"RemoveChromaBroadcasterModule: Exception occurred {ex.Message}");
            }
        }

        public void RefreshChromaBroadcasterSettings()
        {
            // Unlike the timer guard, a null _accounts lets the refresh proceed; only a known
            // logged-out user stops it.
            if (this._accounts != null && !this._accounts.IsLoggedInUser(false))
            {
                return;
            }

            Contract.Common.Device chromaDevice = this._chromaDeviceDetection?.GetChromaBroadcasterDevice();


            if (chromaDevice != null)
            {
                // The connected entry's Device, not the detection result, is the refresh target;
                // nothing happens if the broadcaster isn't connected.
                ConnectedDevice connectedDevice = this._connectedDevices.List.FirstOrDefault(x => x.Device.Handle.Equals(chromaDevice.Handle));

                if (connectedDevice != null)
                {
                    this._lightingEffectsManager?.RefreshLightingEffects(connectedDevice.Device);
                }
            }
        }

        #endregion
    }
}
