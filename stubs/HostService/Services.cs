// Stand-in for the host service's event and manager shapes: device detection, accounts, updates, system events, lighting effects, Chroma SDK, IPackage.
using System;
using Contract.Central;
using Contract.Common;
using Microsoft.Win32;

namespace Common.DeviceDetection
{
    public interface IDeviceDetection
    {
        void DeviceAddedNative(uint productId, uint editionId, long handle);
        void DeviceRemovedNative(uint productId, uint editionId, long handle);
    }

    public class ConnectedDevice
    {
        public Device Device { get; set; }

        public override string ToString()
        {
            return Device?.ToString();
        }
    }
}

namespace Common.IxtelinCentral.Accounts
{
    public class LogoutAccountsEventArgs : EventArgs
    {
    }

    public interface IAccounts
    {
        event Action<UserSettingsChangedEnum> OnPostLoadUserSettings;
        event Action<LogoutAccountsEventArgs> PostLogoutComplete;
        bool IsLoggedInUser(bool refresh);
    }
}

namespace Common.IxtelinCentral.Updates
{
    public class InstallEventArgs : EventArgs
    {
        public string Name { get; set; }
        public bool Result { get; set; }
    }

    public interface IUpdates
    {
        event Action<InstallEventArgs> OnUninstallationCompleted;
    }
}

namespace Common.Host
{
    public interface ISystemEvents
    {
        event Action<PowerModes> OnPostPowerStatusChangedEvent;
    }
}

namespace Common.LightingLib
{
    public interface ILightingEffectsManager
    {
        void RefreshLightingEffects(Device device);
    }
}

namespace Common.ChromaSDKLib
{
    public interface IChromaSDKManager
    {
        Contract.ChromaSDKLib.ChromaSDK GetChromaSDK();
    }
}

namespace SimpleInjector.Packaging
{
    public interface IPackage
    {
        void RegisterServices(Container container);
    }
}
