using Contract.ChromaSDKLib;
using Ixtelin.Synapse3.Common;
using System.Collections.Generic;
using System.Windows.Media;

namespace ChromaApps.ModelLib
{
    /// <summary>
    /// One SDK app as the apps tab shows it.
    /// </summary>
    public class ChromaApp : ObservableObjectModel
    {
        private ApplicationType appType;
        private string description;
        private string developer;
        private bool enabled;
        private string exePath;
        private string id;
        private string title;
        private string webSite;
        private string appColor;
        private ImageSource appLogo;
        private bool isSelected;

        /// <summary>
        /// Device types the app supports; never null
        /// </summary>
        public List<string> SupportedDeviceTypes { get; } = new List<string>();

        /// <summary>
        /// Kind of the app: application or game
        /// </summary>
        public ApplicationType AppType
        {
            get
            {
                return appType;
            }
            set
            {
                appType = value;
                OnPropertyChanged("AppType");
            }
        }

        /// <summary>
        /// Description of the app
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Developer of the app
        /// </summary>
        public string Developer
        {
            get
            {
                return developer;
            }
            set
            {
                developer = value;
                OnPropertyChanged("Developer");
            }
        }

        /// <summary>
        /// Is the app enabled for Chroma
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// Path of the app's executable
        /// </summary>
        public string ExePath
        {
            get
            {
                return exePath;
            }
            set
            {
                exePath = value;
                OnPropertyChanged("ExePath");
            }
        }

        /// <summary>
        /// Unique Id of the app
        /// </summary>
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Title of the app
        /// </summary>
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Web site or e-mail address of the app
        /// </summary>
        public string WebSite
        {
            get
            {
                return webSite;
            }
            set
            {
                webSite = value;
                OnPropertyChanged("WebSite");
            }
        }

        /// <summary>
        /// Colour shown for the app
        /// </summary>
        public string AppColor
        {
            get
            {
                return appColor;
            }
            set
            {
                appColor = value;
                OnPropertyChanged("AppColor");
            }
        }

        /// <summary>
        /// Icon of the app's executable
        /// </summary>
        public ImageSource AppLogo
        {
            get
            {
                return appLogo;
            }
            set
            {
                appLogo = value;
                OnPropertyChanged("AppLogo");
            }
        }

        /// <summary>
        /// Is the app selected in the list
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
    }
}
