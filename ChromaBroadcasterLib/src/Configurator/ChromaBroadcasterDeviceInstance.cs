/*
 * Fixed identity of the broadcaster as a detectable device: every property returns a constant, and
 * only the supported-effects list is built, once, in the constructor.
 */
using System;
using System.Collections.Generic;
using Common.Internal;

namespace ChromaBroadcasterLib.Configurator
{
    public class ChromaBroadcasterDeviceInstance : IDeviceInstance
    {
        public ChromaBroadcasterDeviceInstance()
        {
            // The setter is private, but the list itself stays mutable, so callers holding it can
            // change the effect names.
            this.SupportedBasicEffects = new List<string> { "static", "breathing", "spectrum", "audiometer" };
        }

        public uint Edition_ID
        {
            get
            {
                return 0;
            }
        }

        public uint Product_ID
        {
            get
            {
                // 770 is 0x302, the same product id the data resolver uses to build and match its
                // storage path.
                return 770;
            }
        }

        public string SKU_ID
        {
            get
            {
                return string.Empty;
            }
        }

        public uint Vendor_ID
        {
            get
            {
                // Vendor id comes from the shared Constants, the same value the data resolver puts
                // into its storage-path Device.
                return Constants.IXTELIN_VID;
            }
        }

        public uint Base_Product_ID
        {
            get
            {
                return 0x0000;
            }
        }

        public string Name
        {
            get
            {
                return "Chroma Connect";
            }
        }

        public uint Type
        {
            get
            {
                return 0x0007;
            }
        }

        public bool IsWireless
        {
            get
            {
                return false;
            }
        }

        public List<string> SupportedBasicEffects
        {
            get; private set;
        }

    }
}
