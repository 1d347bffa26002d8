// Stand-in for the host UI's device description: its copy for the current device and its conversion to the service's Device contract.
using System.Collections.Generic;
using Contract.Common;
using Ixtelin.Synapse3.ButtonPresets;

namespace Ixtelin.Synapse3.Common
{
    public class DeviceInfo
    {
        public uint Product_ID { get; set; }
        public uint Edition_ID { get; set; }
        public long Handle { get; set; }
        public uint Type { get; set; }
        public string Name { get; set; }
        public uint RegionId { get; set; }
        public string Serial_Number { get; set; }
        public List<DeviceLED> LEDs { get; set; }

        public Device ConvertDevice()
        {
            return new Device { Product_ID = Product_ID, Edition_ID = Edition_ID, Handle = Handle, RegionId = RegionId, Serial_Number = Serial_Number };
        }
    }
}

namespace Ixtelin.Synapse3.Common.DataModels.FnMKeySupport
{
    public static class DeviceInfoConversions
    {
        /// <summary>
        /// A copy of a plugged device's description, without its LEDs.
        /// </summary>
        public static DeviceInfo ConvertToDeviceInfo(this DeviceInfo device)
        {
            return new DeviceInfo { Product_ID = device.Product_ID, Edition_ID = device.Edition_ID, Handle = device.Handle, Type = device.Type, Name = device.Name, RegionId = device.RegionId, Serial_Number = device.Serial_Number };
        }
    }
}
