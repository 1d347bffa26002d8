// Stand-in for the host UI's application settings: culture, dictionaries, filters (read back from what UpdateSetting saved), current device and profile.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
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

        public ApplicationSetting()
        {
            string file = UtilityFunctions.SettingsFile;
            if (File.Exists(file))
                JsonConvert.PopulateObject(File.ReadAllText(file), this);
        }

        public string CurrentCulture { get; set; } = "en-US";

        /// <summary>
        /// The host's English strings for the keys the module reads.
        /// </summary>
        public Dictionary<string, string> EnglishDictionary { get; set; } = new Dictionary<string, string>
        {
            { "optionAll", "All" },
            { "optionApps", "Apps" },
            { "optionGames", "Games" },
            { Constants.IXTELIN_CHROMABROADCASTER_MODULE, "Chroma Broadcaster" }
        };
        public Dictionary<string, string> OthersDictionary { get; set; } = new Dictionary<string, string>();
        public string ChromaAppsFilterValue { get; set; } = "All";
        public bool ShowDisabledApps { get; set; }
        public bool ShowCompatibleApps { get; set; }
        public bool WindowsHighContrastTheme { get; set; }
        public List<DeviceInfo> PlugedDevices { get; set; } = new List<DeviceInfo>();
        public DeviceInfo CurrentDevice { get; set; }
        public Profile ActiveProfile { get; set; }
    }
}
