/*
 * Routes stored-data requests for a Chroma broadcaster device to resolvers picked per product in
 * the constructor, one each for UI settings, profiles, LED brightness regions and LED power
 * settings. Most members forward to their resolver, and log and return false when that resolver is
 * missing or reports failure. Profile operations also keep dependent data in step. After adding,
 * importing or duplicating a profile, and before renaming one, they ask the device detection
 * object for the broadcaster and create or update one brightness region per broadcaster app plus
 * one power settings entry. Those nested calls go through this class's own overloads, so their
 * null checks and logging apply.
 */
namespace ChromaBroadcasterLib.Configurator
{
    using global::Common.Internal;
    using global::Common.ProfileLib;
    using global::Common.Configurator;
    using Contract.Common;
    using Contract.ChromaBroadcasterLib;
    using Contract.LedBrightnessRegionLib;
    using Contract.LedPowerSettingsLib;
    using Contract.UISettingsLib;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Defines the <see cref="DataChromaBroadcasterFeatureImpl" />
    /// </summary>
    public class DataChromaBroadcasterFeatureImpl :
        IFeatureResolver<UISettings>,
        IProfileResolver,
        IFeatureResolver<Profile>,
        IFeatureResolver<LedBrightnessRegion>,
        IFeatureResolver<LedPowerSettings>
    {
        /// <summary>
        /// Defines the _logger
        /// </summary>
        private readonly ITextLogger _logger;

        /// <summary>
        /// Defines the _manager
        /// </summary>
        private readonly IChromaBroadcasterDeviceDetection _manager;

        /// <summary>
        /// Defines the _uiSettingsResolver
        /// </summary>
        private readonly IDataFeatureResolver<UISettings> _uiSettingsResolver;

        /// <summary>
        /// Defines the _profileResolver
        /// </summary>
        private readonly IDataProfileResolver _profileResolver;

        /// <summary>
        /// Defines the _ledBrightnessRegionResolver
        /// </summary>
        private readonly IDataFeatureResolver<LedBrightnessRegion> _ledBrightnessRegionResolver;

        /// <summary>
        /// Defines the _ledPowerSettingsResolver
        /// </summary>
        private readonly IDataFeatureResolver<LedPowerSettings> _ledPowerSettingsResolver;

        /// <summary>
        /// DataChromaBroadcasterFeatureImpl
        /// </summary>
        /// <param name="logger">ITextLogger</param>
        /// <param name="manager">IChromaBroadcasterDeviceDetection</param>
        /// <param name="device">ChromaBroadcasterDevice</param>
        /// <param name="uiSettingsResolvers">IEnumerable<UISettingsResolver></param>
        /// <param name="profileResolvers">IEnumerable<ProfileResolver></param>
        /// <param name="ledBrightnessRegionResolvers">IEnumerable<LedBrightnessRegionResolver></param>
        /// <param name="ledPowerSettingsResolvers">IEnumerable<LedPowerSettingsResolver></param>
        public DataChromaBroadcasterFeatureImpl(
            ITextLogger logger,
            IChromaBroadcasterDeviceDetection manager,
            ChromaBroadcasterDeviceInstance device,
            IEnumerable<IDataFeatureResolver<UISettings>> uiSettingsResolvers,
            IEnumerable<IDataProfileResolver> profileResolvers,
            IEnumerable<IDataFeatureResolver<LedBrightnessRegion>> ledBrightnessRegionResolvers,
            IEnumerable<IDataFeatureResolver<LedPowerSettings>> ledPowerSettingsResolvers)
        {
            _logger = logger;
            _manager = manager;

            // The same selection rule is used for each resolver kind below. The first resolver
            // whose Id equals the device's Product_ID wins; otherwise the first with Id 0 acts as
            // a generic fallback. For example, given resolvers with Ids 0 and 5, a device with
            // Product_ID 5 gets the Id-5 resolver and one with Product_ID 7 gets the Id-0
            // resolver. With no match and no Id 0, the field stays null.
            _uiSettingsResolver =
                uiSettingsResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID) ??
                uiSettingsResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            _profileResolver =
                profileResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID) ??
                profileResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            _ledBrightnessRegionResolver =
                ledBrightnessRegionResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID) ??
                ledBrightnessRegionResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            _ledPowerSettingsResolver =
                ledPowerSettingsResolvers.FirstOrDefault(resolver => resolver.Id == device.Product_ID) ??
                ledPowerSettingsResolvers.FirstOrDefault(resolver => resolver.Id == 0);

            // A missing resolver is only logged, not thrown, so the object is still built. Each
            // later call on that feature then logs and returns false.
            if (_uiSettingsResolver == null)
            {
                logger.Error("Data uiSettings resolver unavailable.");
            }

            if (_profileResolver == null)
            {
                logger.Error("Data profile resolver unavailable.");
            }

            if (_ledBrightnessRegionResolver == null)
            {
                logger.Error("Data led brightness region resolver unavailable.");
            }

            if (_ledPowerSettingsResolver == null)
            {
                logger.Error("Data led power settings resolver unavailable.");
            }
        }

        #region IUISettings

        /// <summary>
        /// The Add
        /// </summary>
        /// <param name="item">The item<see cref="UISettings"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Add(ref UISettings item)
        {
            // Forwards by ref so that whatever the resolver writes back into item reaches the
            // caller.
            if (_uiSettingsResolver != null)
            {
                return _uiSettingsResolver.Add(ref item);
            }

            _logger.Error("_uiSettingsResolver is null");

            return false;
        }

        /// <summary>
        /// The Delete
        /// </summary>
        /// <param name="item">The item<see cref="UISettings"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Delete(UISettings item)
        {
            // Delete, Get and Set for UI settings return the resolver's result directly, without
            // logging a failure the way the other features do.
            if (_uiSettingsResolver != null)
            {
                return _uiSettingsResolver.Delete(item);
            }

            _logger.Error("_uiSettingsResolver is null");

            return false;
        }

        /// <summary>
        /// The Get
        /// </summary>
        /// <param name="item">The item<see cref="UISettings"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Get(ref UISettings item)
        {
            if (_uiSettingsResolver != null)
            {
                // Get takes item by ref, so the resolver may fill in or replace the object the
                // caller passed.
                return _uiSettingsResolver.Get(ref item);
            }

            _logger.Error("_uiSettingsResolver is null");

            return false;
        }

        /// <summary>
        /// The Set
        /// </summary>
        /// <param name="item">The item<see cref="UISettings"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Set(UISettings item)
        {
            if (_uiSettingsResolver != null)
            {
                return _uiSettingsResolver.Set(item);
            }

            _logger.Error("_uiSettingsResolver is null");

            return false;
        }

        #endregion IUISettings

        #region IProfileResolver

        /// <summary>
        /// The Count
        /// </summary>
        /// <param name="device">The device<see cref="Device"/></param>
        /// <param name="item">The item<see cref="int"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Count(Device device, ref int item)
        {
            // The count is returned through item. The device argument is passed to the resolver
            // unchanged.
            if (_profileResolver != null)
            {
                if (_profileResolver.Count(device, ref item) == false)
                {
                    _logger.Error("Failed to get count using data _profileResolver");

                    return false;
                }

                return true;
            }

            _logger.Error("data _profileResolver is null");

            return false;
        }

        /// <summary>
        /// The GetAt
        /// </summary>
        /// <param name="index">The index<see cref="int"/></param>
        /// <param name="item">The item<see cref="Profile"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool GetAt(int index, ref Profile item)
        {
            if (_profileResolver != null)
            {
                // Whether index is in range is left to the resolver; a false from it is logged and
                // returned.
                if (_profileResolver.GetAt(index, ref item) == false)
                {
                    _logger.Error("Failed to getAt using data _profileResolver");

                    return false;
                }

                return true;
            }

            _logger.Error("data _profileResolver is null");

            return false;
        }

        /// <summary>
        /// The Rename
        /// </summary>
        /// <param name="item">The item<see cref="Profile"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Rename(Profile item)
        {
            // Requires both a non-null item and a profile resolver; otherwise it logs and returns
            // false without touching any settings.
            if (item != null && _profileResolver != null)
            {
                // The broadcaster's app list decides which brightness regions exist. If it cannot
                // be obtained, nothing is renamed, including the profile itself.
                if (_manager.GetChromaBroadcaster(out Contract.ChromaBroadcasterLib.ChromaBroadcaster chromaBroadcasterDevice) == false)
                {
                    return false;
                }

                // Each app's ID becomes the RegionId, giving one brightness region per app for
                // this profile. Each region is read, given the new name on its Profile and written
                // back; the Get and Set results are not checked.
                foreach (ChromaBroadcasterApp app in chromaBroadcasterDevice.Apps)
                {
                    ////
                    //// Configurator
                    ////
                    LedBrightnessRegion ledBrightnessRegion = new LedBrightnessRegion();
                    ledBrightnessRegion.Profile = item;
                    ledBrightnessRegion.RegionId = app.ID;
                    Get(ref ledBrightnessRegion);

                    // The name is applied after Get because Get may replace the region object
                    // through ref. The new name goes onto whatever Profile the loaded region
                    // carries.
                    ledBrightnessRegion.Profile.Name = item.Name;
                    Set(ledBrightnessRegion);
                }

                ////
                //// Configurator
                ////
                LedPowerSettings ledPowerSettings = new LedPowerSettings();
                ledPowerSettings.Profile = item;
                Get(ref ledPowerSettings);

                // Power settings follow the same read, rename and write pattern as the brightness
                // regions, but there is only one entry per profile rather than one per app.
                ledPowerSettings.Profile.Name = item.Name;
                Set(ledPowerSettings);

                // The profile record itself is renamed last, after its brightness and power
                // settings. Only this step's result decides the return value.
                if (_profileResolver.Rename(item) == false)
                {
                    _logger.Error($"Failed to rename using data _profileResolver: {item}");

                    return false;
                }

                return true;
            }

            _logger.Error("data _profileResolver is null");

            return false;
        }

        /// <summary>
        /// The Add
        /// </summary>
        /// <param name="item">The item<see cref="Profile"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Add(ref Profile item)
        {
            if (_profileResolver != null)
            {
                // The profile is added first so that item, possibly updated by the resolver
                // through ref, is what the per-app brightness regions and the power settings are
                // attached to.
                if (_profileResolver.Add(ref item))
                {
                    if (_manager.GetChromaBroadcaster(out Contract.ChromaBroadcasterLib.ChromaBroadcaster chromaBroadcasterDevice) == false)
                    {
                        return false;
                    }

                    // Creates one brightness region per broadcaster app, keyed by app.ID, with the
                    // values a new LedBrightnessRegion starts with. The Add results are ignored,
                    // so true reports only the profile add.
                    foreach (ChromaBroadcasterApp app in chromaBroadcasterDevice.Apps)
                    {
                        ////
                        //// Configurator
                        ////
                        LedBrightnessRegion ledBrightnessRegion = new LedBrightnessRegion();
                        ledBrightnessRegion.Profile = item;
                        ledBrightnessRegion.RegionId = app.ID;
                        Add(ref ledBrightnessRegion);
                    }

                    ////
                    //// Configurator
                    ////
                    LedPowerSettings ledPowerSettings = new LedPowerSettings();
                    // A single power settings entry is created for the profile, in contrast to
                    // brightness, which has one entry per app.
                    ledPowerSettings.Profile = item;
                    Add(ref ledPowerSettings);

                    return true;
                }
            }

            _logger.Error("data _profileResolver is null");

            return false;
        }

        /// <summary>
        /// The Delete
        /// </summary>
        /// <param name="item">The item<see cref="Profile"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Delete(Profile item)
        {
            if (_profileResolver != null)
            {
                // A failed delete is only logged; the method still goes on to pick the profile at
                // index 0.
                if (_profileResolver.Delete(item) == false)
                {
                    _logger.Error($"Failed to delete using data _profileResolver: {item}");
                }

                // The probe carries only the deleted profile's Device. GetAt fills in the profile
                // at index 0, that profile is passed to Set, and Set's result is returned.
                Profile currentItem = new Profile();
                currentItem.Device = item.Device;
                if (GetAt(0, ref currentItem))
                {
                    // GetAt takes currentItem by ref and could replace it, so it is checked for
                    // null again before Set.
                    if (currentItem != null)
                    {
                        return Set(currentItem);
                    }
                }
            }

            _logger.Error("data _profileResolver is null");

            return false;
        }

        /// <summary>
        /// The Get
        /// </summary>
        /// <param name="item">The item<see cref="Profile"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Get(ref Profile item)
        {
            if (_profileResolver != null)
            {
                // A resolver failure is logged here, and false is returned so that callers can
                // tell it apart from success.
                if (_profileResolver.Get(ref item) == false)
                {
                    _logger.Error("Failed to get using data _profileResolver");

                    return false;
                }

                return true;
            }

            _logger.Error("data _profileResolver is null");

            return false;
        }

        /// <summary>
        /// The Set
        /// </summary>
        /// <param name="item">The item<see cref="Profile"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Set(Profile item)
        {
            if (_profileResolver != null)
            {
                // The profile's text form is included in the error so the failing item can be
                // identified.
                if (_profileResolver.Set(item) == false)
                {
                    _logger.Error($"Failed to set using data _profileResolver: {item}");

                    return false;
                }

                return true;
            }

            _logger.Error("data _profileResolver is null");

            return false;
        }

        /// <summary>
        /// The Duplicate
        /// </summary>
        /// <param name="item">The item<see cref="Profile"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Duplicate(ref Profile item)
        {
            if (_profileResolver != null)
            {
                // Keeps the reference passed in before the resolver replaces item through ref with
                // the new copy, so the source profile's brightness and power settings can still be
                // read.
                Profile backupItem = item;
                if (_profileResolver.Duplicate(ref item))
                {
                    // As in Add, the app list sets which brightness regions are copied. If it
                    // cannot be read, false is returned even though the resolver's Duplicate has
                    // already succeeded.
                    if (_manager.GetChromaBroadcaster(out Contract.ChromaBroadcasterLib.ChromaBroadcaster chromaBroadcasterDevice) == false)
                    {
                        return false;
                    }

                    foreach (ChromaBroadcasterApp app in chromaBroadcasterDevice.Apps)
                    {
                        ////
                        //// Configurator
                        ////
                        LedBrightnessRegion ledBrightnessRegion = new LedBrightnessRegion();
                        // Brightness is read from the source profile and then saved under the
                        // duplicate, copying it across.
                        ledBrightnessRegion.Profile = backupItem;
                        ledBrightnessRegion.RegionId = app.ID;
                        Get(ref ledBrightnessRegion);

                        // The region as returned by Get, now holding the source's values, is
                        // pointed at the duplicate before Set, so only its Profile changes.
                        ledBrightnessRegion.Profile = item;
                        Set(ledBrightnessRegion);
                    }

                    ////
                    //// Configurator
                    ////
                    LedPowerSettings ledPowerSettings = new LedPowerSettings();
                    // Power settings are copied the same way: they are read under the source
                    // profile and then saved under the duplicate.
                    ledPowerSettings.Profile = backupItem;
                    Get(ref ledPowerSettings);

                    ledPowerSettings.Profile = item;
                    Set(ledPowerSettings);

                    return true;
                }
            }

            _logger.Error("data _profileResolver is null");

            return false;
        }

        /// <summary>
        /// The Import
        /// </summary>
        /// <param name="item">The item<see cref="Profile"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Import(ref Profile item)
        {
            if (_profileResolver != null)
            {
                // Import follows the same pattern as Add. After the resolver imports item, default
                // brightness regions per app and one power settings entry are created for it
                // rather than copied from any source.
                if (_profileResolver.Import(ref item))
                {
                    if (_manager.GetChromaBroadcaster(out Contract.ChromaBroadcasterLib.ChromaBroadcaster chromaBroadcasterDevice) == false)
                    {
                        return false;
                    }

                    foreach (ChromaBroadcasterApp app in chromaBroadcasterDevice.Apps)
                    {
                        ////
                        //// Configurator
                        ////
                        LedBrightnessRegion ledBrightnessRegion = new LedBrightnessRegion();
                        ledBrightnessRegion.Profile = item;
                        ledBrightnessRegion.RegionId = app.ID;
                        Add(ref ledBrightnessRegion);
                    }

                    ////
                    //// Configurator
                    ////
                    LedPowerSettings ledPowerSettings = new LedPowerSettings();
                    ledPowerSettings.Profile = item;
                    Add(ref ledPowerSettings);

                    return true;
                }
            }

            _logger.Error("data _profileResolver is null");

            return false;
        }

        #endregion IProfileResolver

        #region ILedBrightnessResolver

        /// <summary>
        /// The Add
        /// </summary>
        /// <param name="item">The item<see cref="LedBrightnessRegion"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Add(ref LedBrightnessRegion item)
        {
            if (_ledBrightnessRegionResolver != null)
            {
                // These brightness region overloads are the ones the profile methods call for each
                // app. A failure here is logged but not passed on by those callers.
                if (_ledBrightnessRegionResolver.Add(ref item) == false)
                {
                    _logger.Error("Failed to add using data _ledBrightnessRegionResolver");

                    return false;
                }

                return true;
            }

            _logger.Error("data _ledBrightnessRegionResolver is null");

            return false;
        }

        /// <summary>
        /// The Delete
        /// </summary>
        /// <param name="item">The item<see cref="LedBrightnessRegion"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Delete(LedBrightnessRegion item)
        {
            if (_ledBrightnessRegionResolver != null)
            {
                // A null item is treated as nothing to delete and reports success without calling
                // the resolver.
                if (item != null)
                {
                    if (_ledBrightnessRegionResolver.Delete(item) == false)
                    {
                        _logger.Error("Failed to delete using data _ledBrightnessRegionResolver");

                        return false;
                    }
                }

                return true;
            }

            _logger.Error("data _ledBrightnessRegionResolver is null");

            return false;
        }

        /// <summary>
        /// The Get
        /// </summary>
        /// <param name="item">The item<see cref="LedBrightnessRegion"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Get(ref LedBrightnessRegion item)
        {
            if (_ledBrightnessRegionResolver != null)
            {
                // Called by Rename and Duplicate before Set, with Profile and RegionId already
                // filled in to select the region.
                if (_ledBrightnessRegionResolver.Get(ref item) == false)
                {
                    _logger.Error("Failed to get using data _ledBrightnessRegionResolver");

                    return false;
                }

                return true;
            }

            _logger.Error("data _ledBrightnessRegionResolver is null");

            return false;
        }

        /// <summary>
        /// The Set
        /// </summary>
        /// <param name="item">The item<see cref="LedBrightnessRegion"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Set(LedBrightnessRegion item)
        {
            if (_ledBrightnessRegionResolver != null)
            {
                // Follows the same null rule as Delete: a null item returns true and the resolver
                // is not called.
                if (item != null)
                {
                    if (_ledBrightnessRegionResolver.Set(item) == false)
                    {
                        _logger.Error($"Failed to set using data _ledBrightnessRegionResolver: {item}");

                        return false;
                    }
                }

                return true;
            }

            _logger.Error("data _ledBrightnessRegionResolver is null");

            return false;
        }

        #endregion ILedBrightnessResolver

        #region ILedPowerSettings

        /// <summary>
        /// The Add
        /// </summary>
        /// <param name="item">The item<see cref="LedPowerSettings"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Add(ref LedPowerSettings item)
        {
            if (_ledPowerSettingsResolver != null)
            {
                // Called once per profile by the profile Add and Import methods, with only Profile
                // filled in.
                if (_ledPowerSettingsResolver.Add(ref item) == false)
                {
                    _logger.Error("Failed to add using data _ledPowerSettingsResolver");

                    return false;
                }

                return true;
            }

            _logger.Error("data _ledPowerSettingsResolver is null");

            return false;
        }

        /// <summary>
        /// The Delete
        /// </summary>
        /// <param name="item">The item<see cref="LedPowerSettings"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Delete(LedPowerSettings item)
        {
            if (_ledPowerSettingsResolver != null)
            {
                // A null item returns true without reaching the resolver.
                if (item != null)
                {
                    if (_ledPowerSettingsResolver.Delete(item) == false)
                    {
                        _logger.Error("Failed to delete using data _ledPowerSettingsResolver");

                        return false;
                    }
                }

                return true;
            }

            _logger.Error("data _ledPowerSettingsResolver is null");

            return false;
        }

        /// <summary>
        /// The Get
        /// </summary>
        /// <param name="item">The item<see cref="LedPowerSettings"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Get(ref LedPowerSettings item)
        {
            if (_ledPowerSettingsResolver != null)
            {
                // Rename and Duplicate use this to load the current power settings for a profile
                // before writing them back.
                if (_ledPowerSettingsResolver.Get(ref item) == false)
                {
                    _logger.Error("Failed to get using data _ledPowerSettingsResolver");

                    return false;
                }

                return true;
            }

            _logger.Error("data _ledPowerSettingsResolver is null");

            return false;
        }

        /// <summary>
        /// The Set
        /// </summary>
        /// <param name="item">The item<see cref="LedPowerSettings"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool Set(LedPowerSettings item)
        {
            if (_ledPowerSettingsResolver != null)
            {
                // A null item is a no-op that reports success; only a resolver failure or a
                // missing resolver gives false.
                if (item != null)
                {
                    if (_ledPowerSettingsResolver.Set(item) == false)
                    {
                        _logger.Error($"Failed to set using data _ledPowerSettingsResolver: {item}");

                        return false;
                    }
                }

                return true;
            }

            _logger.Error("data _ledPowerSettingsResolver is null");

            return false;
        }

        #endregion ILedPowerSettings
    }
}
