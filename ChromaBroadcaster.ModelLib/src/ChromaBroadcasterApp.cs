using Contract.ChromaBroadcasterLib;
using Ixtelin.Synapse3.Common;
using System.Drawing;

namespace ChromaBroadcaster.ModelLib
{
    public partial class ChromaBroadcasterApp : ObservableObjectModel
    {
        /// <summary>
        /// Empty constructor
        /// </summary>
        public ChromaBroadcasterApp()
        {

        }

        /// <summary>
        /// Maps contract object to model object. 
        /// </summary>
        /// <param name="chromaAppContract">The contract object to be mapped to the model object.</param>
        public ChromaBroadcasterApp(Contract.ChromaBroadcasterLib.ChromaBroadcasterApp chromaAppContract)
        {
            // Each assignment goes through a property setter, so a change notification is raised
            // for every field while the object is being built.
            this.Id = chromaAppContract.ID;
            // Only a contract State of exactly 1 counts as enabled; every other value maps to
            // false.
            this.IsEnabled = (chromaAppContract.State == 1);
            this.AppName = chromaAppContract.Name;
            this.AppPath = chromaAppContract.Path;
            // IsBroadcasting is copied as it stands when the model is built; it does not change
            // here unless this property is set again.
            this.IsAppBroadcasting = chromaAppContract.IsBroadcasting;
        }

        /// <summary>
        /// Unique Id of the app
        /// </summary>
        public uint Id
        {
            get
            {
                return id;
            }
            set
            {
                // The value is stored and the event raised even when it equals the current one, so
                // a bound view refreshes on every assignment.
                id = value;
                OnPropertyChanged("Id");
            }
        }
        /// <summary>
        /// Is the app Enabled for Chroma Intergation
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        /// <summary>
        /// Name of the app
        /// </summary>
        public string AppName
        {
            get
            {
                return appName;
            }
            set
            {
                appName = value;
                OnPropertyChanged("AppName");
            }
        }
        /// <summary>
        /// Icon of the app, extracted once for the current path
        /// </summary>
        public System.Drawing.Icon AppIcon { get { return appIcon ?? (appIcon = System.Drawing.Icon.ExtractAssociatedIcon(AppPath)); } }
        /// <summary>
        /// Path of the app relevenat to the users system.
        /// </summary>
        public string AppPath
        {
            get
            {
                return appPath;
            }
            set
            {
                appPath = value;
                appIcon = null;
                OnPropertyChanged("AppPath");
                // AppIcon has no setter and is computed from AppPath, so bindings to it refresh
                // only when this notification is raised with the path change.
                OnPropertyChanged("AppIcon");
            }
        }
        /// <summary>
        /// Is this App a Running Process on the users system that is able to hook into Chroma broadcast data.
        /// </summary>
        public bool IsAppBroadcasting
        {
            get
            {
                return isAppBroadcasting;
            }
            set
            {
                isAppBroadcasting = value;
                OnPropertyChanged("IsAppBroadcasting");
            }
        }
    }
}
