// Stand-in for the host UI's client of the service's profiles: one active profile per device handle, kept here.
using System;
using System.Collections.Generic;
using Contract.Common;
using Ixtelin.Synapse3.Common.UIDeviceComm;

namespace Ixtelin.Synapse3.Common
{
    public class ProfileControllerClient : IProfileControllerClient, IDisposable
    {
        private static readonly Dictionary<long, Profile> activeProfiles = new Dictionary<long, Profile>();

        /// <summary>
        /// The device's active profile; a device seen for the first time gets a new one.
        /// </summary>
        public Profile GetActiveProfileByDeviceHandle(long handle)
        {
            lock (activeProfiles)
            {
                Profile profile;
                if (!activeProfiles.TryGetValue(handle, out profile))
                {
                    profile = new Profile { Guid = Guid.NewGuid(), Device = new Device { Handle = handle } };
                    activeProfiles[handle] = profile;
                }
                return profile;
            }
        }

        public void Dispose()
        {
        }
    }
}

namespace Ixtelin.Synapse3.Common.UIDeviceComm
{
    /// <summary>
    /// The host UI's device-communication view of the profile service.
    /// </summary>
    public interface IProfileControllerClient
    {
        Profile GetActiveProfileByDeviceHandle(long handle);
    }
}
