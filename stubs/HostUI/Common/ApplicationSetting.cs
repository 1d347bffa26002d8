// Stand-in for the host UI's application settings: culture, dictionaries, filters, current device and profile.
using System.Collections.Generic;
using Contract.Common;

namespace Ixtelin.Synapse3.Common
{
    public class ApplicationSetting
    {
        public static ApplicationSetting _instance = new ApplicationSetting();

        public static ApplicationSetting GetApplicationSettingInstance()
        {
            return _instance;
        }

        public string CurrentCulture { get; set; } = "en-US";
        public Dictionary<string, string> EnglishDictionary { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> OthersDictionary { get; set; } = new Dictionary<string, string>();
        public string ChromaAppsFilterValue { get; set; }
        public bool ShowDisabledApps { get; set; }
        public bool ShowCompatibleApps { get; set; }
        public bool WindowsHighContrastTheme { get; set; }
        public List<DeviceInfo> PlugedDevices { get; set; } = new List<DeviceInfo>();
        public DeviceInfo CurrentDevice { get; set; }
        public Profile ActiveProfile { get; set; }
    }
}
