using Contract.Common;
using Ixtelin.Synapse3.Common;
using System.Collections.ObjectModel;

namespace ChromaApps.ModelLib
{
    /// <summary>
    /// The SDK's app list as the apps tab shows it: the global switch, the device and the apps.
    /// </summary>
    public class ChromaAppsModel : ObservableObjectModel
    {
        private bool globalEnabled;
        private Device device;
        private ObservableCollection<ChromaApp> chromaApplications = new ObservableCollection<ChromaApp>();

        /// <summary>
        /// Is Chroma enabled for all apps
        /// </summary>
        public bool GlobalEnabled
        {
            get
            {
                return globalEnabled;
            }
            set
            {
                globalEnabled = value;
                OnPropertyChanged("GlobalEnabled");
            }
        }

        /// <summary>
        /// Device the list belongs to
        /// </summary>
        public Device Device
        {
            get
            {
                return device;
            }
            set
            {
                device = value;
                OnPropertyChanged("Device");
            }
        }

        /// <summary>
        /// Apps in the order the SDK keeps them
        /// </summary>
        public ObservableCollection<ChromaApp> ChromaApplications
        {
            get
            {
                return chromaApplications;
            }
            set
            {
                chromaApplications = value;
                OnPropertyChanged("ChromaApplications");
            }
        }
    }
}
