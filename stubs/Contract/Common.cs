// Stand-in for the host's Contract.Common and Contract.Central types: devices, profiles and the settings-load status.
using System;

namespace Contract.Common
{
    [Serializable]
    public class Device
    {
        public uint Product_ID { get; set; }
        public uint Edition_ID { get; set; }
        public uint Vendor_ID { get; set; }
        public long Handle { get; set; }
        public uint RegionId { get; set; }
        public string Serial_Number { get; set; }

        public override string ToString()
        {
            return $"Device {Product_ID}/{Edition_ID} handle {Handle}";
        }
    }

    [Serializable]
    public class Profile
    {
        public static readonly Guid _id = new Guid("ac934a61-698b-45d2-9176-d4d09ab417ad");

        /// <summary>
        /// Identity of a stored profile, given by the profile resolver when it adds the profile.
        /// </summary>
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public Device Device { get; set; }

        public override string ToString()
        {
            return $"Profile {Name} ({Guid})";
        }
    }
}

namespace Contract.Central
{
    public enum UserSettingsChangedEnum
    {
        Loaded,
        CloudFailed
    }
}
