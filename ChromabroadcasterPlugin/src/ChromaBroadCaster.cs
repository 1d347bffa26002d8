/*
 * Backs the plugin's panel with a view model that tracks the selected tab and builds the devices
 * tab's connection view model when needed, and defines the plugin entry class that owns that
 * panel. The panel sets the view model's tab index, and only index 1 creates or reloads the
 * ChromaConnectViewModel. A profile controller client is made at construction; it is disposed,
 * along with the connection view model, when the unloaded command runs. The plugin class creates
 * the panel at construction, gives it the plugin model whenever UI content is requested, and
 * starts a reload on plugin start.
 */
using System.Threading;
using System.Windows;
using System.Windows.Input;
using ChromaBroadcaster.ViewModelLib;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.CommonResources.Common;
using Ixtelin.Synapse3.Configurator.Plugins;
using Ixtelin.Synapse3.Logging;
using Ixtelin.Synapse3.Model;
using Ixtelin.Synapse3.ViewModelCommon;
using Contract.Common;
using ChromaBroadcaster;
using ChromaConnect;
using ChromaConnectCommon;
using System.Windows.Threading;
using Ixtelin.Synapse3.Common.Interfaces;
using Ixtelin.Synapse3.Common.UIDeviceComm;

namespace ChromabroadcasterLib
{
    public class ChromabroadcasterViewModel : ObservableObjectModel
    {
        /// <summary>
        /// -1 is the cleared state, set by the panel on unload; it loads nothing.
        /// </summary>
        private int selectedTabIndex = -1;
        public int SelectedTabIndex
        {
            get
            {
                return selectedTabIndex;
            }
            set
            {
                // Only a changed value notifies and loads, so assigning the current index again
                // does not reload the devices tab.
                if (this.selectedTabIndex != value)
                {
                    this.selectedTabIndex = value;
                    OnPropertyChanged("SelectedTabIndex");
                    TabSelectionChanged();
                }
            }
        }

        private ProfileControllerClient profileControllerClient = null;
        
        private ChromaConnectViewModel chromaConnectDataContext;
        public ChromaConnectViewModel ChromaConnectDataContext
        {
            get { return chromaConnectDataContext; }
            set { 
                chromaConnectDataContext = value; 
                OnPropertyChanged("ChromaConnectDataContext"); 
            }
        }

        private LightingModel lightingDataContext;
        public LightingModel LightingDataContext
        {
            get
            {
                // Created on first read, so this getter never returns null, even after null is
                // assigned.
                if (lightingDataContext == null)
                    lightingDataContext = new LightingModel();
                return lightingDataContext;
            }
            set { lightingDataContext = value; OnPropertyChanged("LightingDataContext"); }
        }
        public ICommand UnLoadedCommand { get; set; }

        /// <summary>
        /// Passed on to the connection view model built for the devices tab.
        /// </summary>
        private SynchronizationContext uiContext = null;
        public ChromabroadcasterViewModel(SynchronizationContext uiContext)
        {
            this.uiContext = uiContext;
            Initialize();
            InitializeCommands();
        }
        
        /// <summary>
        /// Initialize default instances.
        /// </summary>
        private void Initialize()
        {
            profileControllerClient = new ProfileControllerClient();
        }

        /// <summary>
        /// Initialize commands
        /// </summary>
        private void InitializeCommands()
        {
            UnLoadedCommand = new RelayCommand(Unloaded);
        }

        /// <summary>
        /// On Tab Selection call respective functions
        /// </summary>
        private void TabSelectionChanged()
        {
            if (SelectedTabIndex == -1)
                return;
            LoadControlsForSelectedTab();
        }

        private void LoadControlsForSelectedTab()
        {

            // Only index 1 loads anything here; 0 and other indexes stop at this check.
            if (SelectedTabIndex == 1)
            {
                LoadDevicesTab();
            }
        }
        private void LoadDevicesTab()
        {
            // The first visit constructs the view model with its logger, launcher, clients and the
            // hub client from Instance(); later visits reuse it and call OnLoad.
            if(ChromaConnectDataContext == null)
            this.ChromaConnectDataContext = new ChromaConnectViewModel(this.uiContext, new ChromaConnect.Common.Logger(), new ProcessLauncher(), new ChromaBroadcasterClient(), ChromaBroadcasterHubClient.Instance());
            else
                this.ChromaConnectDataContext.OnLoad();            

            if (LightingDataContext == null)
                LightingDataContext = new LightingModel();
        }

        /// <summary>
        /// The profile client is only created in the constructor, so after this runs the view model
        /// keeps no client until a new view model is built.
        /// </summary>
        private void Unloaded(object obj)
        {
            if (profileControllerClient != null)
            {
                this.profileControllerClient.Dispose();
                profileControllerClient = null;
            }
           
            if (ChromaConnectDataContext != null)
            {
                // Cleared after disposal, so the next devices-tab visit builds a new one.
                ChromaConnectDataContext.Dispose();
                ChromaConnectDataContext = null;
            }
        }
    }

    public class RzSynapseChromaBroadcaster : PluginBase
    {
        public RzSynapseChromaBroadcaster()
        {
            // Building the panel already starts its background load, before OnPluginStart runs.
            _Panel = new MainControl();
        }

        private MainControl _Panel = null;

        public override System.Windows.Controls.UserControl GetUiContent()
        {
            // Reassigned on every request, so the panel sees the current plugin model.
            _Panel.PluginModelObject = this.GetSetPluginModel;
            return _Panel;
        }

        public override void OnPluginStart()
        {
            base.OnPluginStart();
            // Reloads the panel; this does nothing while the constructor's load is still running.
            _Panel.InitializePlugin();
        }

        public override void OnPluginStop()
        {
            _Panel = null;
            base.OnPluginStop();

        }

        public Dispatcher GetDispatcher()
        {
            // The dispatcher of the thread that created the panel.
            return _Panel.Dispatcher;
        }
    }
} 
