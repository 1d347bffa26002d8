/*
 * Answers configurator feature requests with a bool result, handing each one to the stored-data,
 * device or profile-activation collaborator. Settings and profile reads come from storage. Profile
 * changes are stored and then re-activated on the device. Brightness writes go to the device first
 * and then to storage. Any collaborator that is null makes its part report false or be skipped.
 * DEFAULT mode first makes sure the device has a profile, then activates it.
 */
using Common.Internal;
using Common.Configurator;
using Contract.Feature.Mode;
using Contract.UISettingsLib;
using Contract.LedPowerStateLib;
using Common.ProfileLib;
using Contract.Common;
using Contract.LedBrightnessRegionLib;
using Contract.LedPowerSettingsLib;
using System;
using System.Linq;

namespace ChromaBroadcasterLib.Configurator
{
    /// <summary>
    /// Routes features to stored data (_dataImpl), the device (_deviceImpl) or profile activation
    /// (_p2d). Add, Delete and some Get members throw NotImplementedException for some features.
    /// </summary>
    public class ChromaBroadcasterFeatureImpl :
        IConfiguratorImpl,
        IFeatureResolver<FeatureMode>,
        IFeatureResolver<UISettings>,
        IFeatureResolver<LedPowerState>,
        IProfileResolver,
        IFeatureResolver<Contract.Common.Profile>,
        IFeatureResolver<LedBrightnessRegion>,
        IFeatureResolver<LedPowerSettings>
    {
        private readonly ITextLogger _logger;
        private readonly DataChromaBroadcasterFeatureImpl _dataImpl;
        private readonly DeviceChromaBroadcasterFeatureImpl _deviceImpl;
        /// <summary>
        /// Pushes the device's active profile to hardware after profile changes and in DEFAULT
        /// mode.
        /// </summary>
        private readonly ChromaBroadcasterProfileToDevice _p2d;

        /// <summary>
        /// The package registers all four collaborators as singletons, so this instance shares them
        /// with the other singletons built from those registrations.
        /// </summary>
        public ChromaBroadcasterFeatureImpl(
            ITextLogger logger,
            DeviceChromaBroadcasterFeatureImpl deviceImpl,
            DataChromaBroadcasterFeatureImpl dataImpl,
            ChromaBroadcasterProfileToDevice p2d)
        {
            _logger = logger;
            _deviceImpl = deviceImpl;
            _dataImpl = dataImpl;
            _p2d = p2d;
        }

        public BaseConfigurator Configurator { get; set; }

        /// <summary>
        /// FeatureMode only supports Set; Add, Delete and Get throw, so callers must route only Set
        /// here.
        /// </summary>
        public bool Add(ref FeatureMode item)
        {
            throw new System.NotImplementedException();
        }

        public bool Delete(FeatureMode item)
        {
            throw new System.NotImplementedException();
        }

        public bool Get(ref FeatureMode item)
        {
            throw new System.NotImplementedException();
        }

        public bool Set(FeatureMode item)
        {
            // Starts true, so CUSTOMIZE and unknown modes still return true.
            bool result = true;
            // Mode is a raw uint, so each case casts a MODE value to uint to compare.
            uint value = item.Mode;
            switch (value)
            {
                case ((uint)Contract.Feature.Mode.MODE.DEFAULT):
                    // Filled through the ref argument of Count; it stays 0 if Count does not write
                    // it.
                    int profileCount = 0;
                    // If counting fails, or _dataImpl is null, DEFAULT mode does nothing and
                    // returns true.
                    if (_dataImpl?.Count(item.Device, ref profileCount) ?? false)
                    {
                        // Creates a default profile only when the device has none, so activation
                        // below always has a profile to load.
                        if (profileCount <= 0)
                        {
                            // The new profile carries only the device; its other fields are left
                            // at their defaults for the storage layer.
                            Contract.Common.Profile profile = new Contract.Common.Profile();
                            profile.Device = item.Device;

                            // Add takes the profile by ref and may replace it, so the null check
                            // runs after the call.
                            if (this._dataImpl.Add(ref profile) && profile != null)
                            {
                                this._logger.Info("Default profile added");
                                result = true;
                            }
                            else
                            {
                                this._logger.Error("Failed to add default profile.");
                                result = false;
                            }
                        }

                        // This assignment replaces the add result, so a failed default-profile add
                        // is still reported as success if activation succeeds.
                        result = _p2d?.SetActiveProfileToDevice(item.Device) ?? false;
                        if (!result)
                        {
                            this._logger.Error("Failed active profile to device.");
                        }
                    }
                    break;
                // Both playback modes share one device write; the debug log below tells them
                // apart.
                case ((uint)Contract.Feature.Mode.MODE.PLAYBACK_FIRMWARE):
                case ((uint)Contract.Feature.Mode.MODE.PLAYBACK_DRIVER):
                    // Playback modes go straight to the device; a failure is logged and returned.
                    if (_deviceImpl?.Set(item) != true)
                    {
                        this._logger.Error(string.Format("Failed to set FeatureMode {0} to device", item));
                        result = false;
                    }
                    else
                    {
                        this._logger.Debug(string.Format("Device pid : {0} now in {1} mode", item.Device.Product_ID, (item.Mode == (uint)Contract.Feature.Mode.MODE.PLAYBACK_DRIVER) ? "driver" : "firmware"));
                    }
                    break;
                case ((uint)Contract.Feature.Mode.MODE.CUSTOMIZE):
                    // noop
                    break;
                // An unknown mode is only logged, so Set still returns true for it.
                default:
                    this._logger.Warn(string.Format("Mode {0} unsupported by device.", item.Mode));
                    break;
            }
            return result;
        }

        /// <summary>
        /// UISettings live only in storage; no device call is made for any of these four members.
        /// </summary>
        public bool Add(ref UISettings item)
        {
            return _dataImpl?.Add(ref item) ?? false;
        }

        public bool Delete(UISettings item)
        {
            return _dataImpl?.Delete(item) ?? false;
        }

        public bool Get(ref UISettings item)
        {
            return _dataImpl?.Get(ref item) ?? false;
        }

        public bool Set(UISettings item)
        {
            return _dataImpl?.Set(item) ?? false;
        }

        /// <summary>
        /// LedPowerState supports only Set; Add, Delete and Get throw.
        /// </summary>
        public bool Add(ref LedPowerState item)
        {
            throw new System.NotImplementedException();
        }

        public bool Delete(LedPowerState item)
        {
            throw new System.NotImplementedException();
        }

        public bool Get(ref LedPowerState item)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Power state goes only to the device and is not stored here.
        /// </summary>
        public bool Set(LedPowerState item)
        {
            return _deviceImpl?.Set(item) ?? false;
        }

        /// <summary>
        /// Counts stored profiles for one device and writes the count into item.
        /// </summary>
        public bool Count(Contract.Common.Device device, ref int item)
        {
            return _dataImpl?.Count(device, ref item) ?? false;
        }

        /// <summary>
        /// Reads the profile at a storage index into item; range checks are left to _dataImpl.
        /// </summary>
        public bool GetAt(int index, ref Contract.Common.Profile item)
        {
            return _dataImpl?.GetAt(index, ref item) ?? false;
        }

        public bool Rename(Contract.Common.Profile item)
        {
            return _dataImpl?.Rename(item) ?? false;
        }

        /// <summary>
        /// Example: the store fails (false) and activation succeeds (true), so false OR true gives
        /// true.
        /// </summary>
        public bool Add(ref Contract.Common.Profile item)
        {
            bool result = false;
            if(_dataImpl != null)
                result = _dataImpl.Add(ref item);
            // Result uses OR: either the stored change or the activation succeeding counts as
            // success. Activation runs even when the add failed.
            if(_p2d != null)
                result |= _p2d.SetActiveProfileToDevice(item.Device);
            return result;
        }

        public bool Delete(Contract.Common.Profile item)
        {
            bool result = false;
            if (_dataImpl != null)
                result = _dataImpl.Delete(item);
            // Here activation overwrites the delete result instead of combining it, unlike Add and
            // Set.
            if (_p2d != null)
                result = _p2d.SetActiveProfileToDevice(item.Device);
            return result;
        }

        /// <summary>
        /// Reads come from storage only and do not touch the device.
        /// </summary>
        public bool Get(ref Contract.Common.Profile item)
        {
            return _dataImpl?.Get(ref item) ?? false;
        }

        public bool Set(Contract.Common.Profile item)
        {
            bool result = false;
            if (_dataImpl != null)
                result = _dataImpl.Set(item);
            // Activates after the stored update, so the device loads the profile as just saved.
            if (_p2d != null)
                result |= _p2d.SetActiveProfileToDevice(item.Device);
            return result;
        }

        /// <summary>
        /// Duplicates only in storage; no activation follows, so the device keeps its current
        /// profile.
        /// </summary>
        public bool Duplicate(ref Contract.Common.Profile item)
        {
            bool result = false;
            if (_dataImpl != null)
                result = _dataImpl.Duplicate(ref item);
            return result;
        }

        /// <summary>
        /// Import is storage-only too and returns false when _dataImpl is null.
        /// </summary>
        public bool Import(ref Contract.Common.Profile item)
        {
            return _dataImpl?.Import(ref item) ?? false;
        }

        /// <summary>
        /// LedBrightnessRegion cannot be added or deleted here; only Get and Set are routed.
        /// </summary>
        public bool Add(ref LedBrightnessRegion item)
        {
            throw new NotImplementedException();
        }

        public bool Delete(LedBrightnessRegion item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reads from storage only, even though Set also writes to the device.
        /// </summary>
        public bool Get(ref LedBrightnessRegion item)
        {
            return _dataImpl?.Get(ref item) ?? false;
        }

        /// <summary>
        /// Example: the device write fails (false) and the stored write succeeds (true), so the
        /// method returns true.
        /// </summary>
        public bool Set(LedBrightnessRegion item)
        {
            bool result = false;
            if (_deviceImpl != null)
                result = _deviceImpl.Set(item);
            // The device write happens first; the method is true if either the device write or the
            // stored write succeeds.
            if (_dataImpl != null)
                result |= _dataImpl.Set(item);
            return result;
        }

        public bool Add(ref LedPowerSettings item)
        {
            throw new System.NotImplementedException();
        }

        public bool Delete(LedPowerSettings item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// LedPowerSettings are read from storage only; Add and Delete throw.
        /// </summary>
        public bool Get(ref LedPowerSettings item)
        {
            return _dataImpl?.Get(ref item) ?? false;
        }

        /// <summary>
        /// Unlike LedPowerState, these settings are only stored and never sent to the device from
        /// here.
        /// </summary>
        public bool Set(LedPowerSettings item)
        {
            return _dataImpl?.Set(item) ?? false;
        }
    }
}
