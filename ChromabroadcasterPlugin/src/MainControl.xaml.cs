/*
 * Hosts the plugin's tabbed WPF panel: it picks the broadcaster device, loads its active profile
 * and lighting controls, and keeps navigation history and the product bar in step with the
 * selected tab. InitializeAndLoad makes a new view model as DataContext and runs a background
 * worker that sets the current device and active profile, then initializes lighting and apps. Tab
 * changes record history and pass the index to the view model, which loads the devices tab for
 * index 1. Unloading resets both tab indexes to -1, unloads child controls and runs the view
 * model's unload command, unless the high contrast flag is set.
 */
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Logging;
using Ixtelin.Synapse3.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ChromaBroadcaster.ViewModelLib;
using System.ComponentModel;
using Contract.Common;
using System.Linq;
using Ixtelin.Synapse3.Common.DataModels.FnMKeySupport;
using Ixtelin.Synapse3.DynamicTabMenu;
using Microsoft.Win32;

namespace ChromabroadcasterLib
{
    public partial class MainControl : UserControl, CommonNavigationalPropertiesInterface
    {
        /// <summary>
        /// Compared with each plugged device's Product_ID to choose the current device.
        /// </summary>
        private const int ChromaBroadcasterProductID = 0x302;
        public Ixtelin.Synapse3.Model.PluginModel PluginModelObject { get; set; }
        /// <summary>
        /// RunWorkerAsync throws while a run is in progress, which is why InitializeAndLoad checks
        /// IsBusy first.
        /// </summary>
        BackgroundWorker worker = new BackgroundWorker();        
        /// <summary>
        /// -1 is the value passed to navigation history when no back or forward step is pending.
        /// </summary>
        private int isBackForward;
        private Ixtelin.Synapse3.Common.UserNavigationHistory objUserNavigationHistory;
        ChromabroadcasterViewModel objChromaBroadcasterVM;
        /// <summary>
        /// Re-entry flag for the tab selection handler.
        /// </summary>
        bool isLoading = false;

        public MainControl()
        {
            // Runs first so the named child controls exist before the worker uses them.
            InitializeComponent();
            // The handler is attached once here, though InitializeAndLoad can start the worker
            // more than once, one run at a time.
            worker.DoWork += new DoWorkEventHandler(WorkerDoWork);
            this.Unloaded += new RoutedEventHandler(MainControlUnloaded);
            this.Loaded += MainControlLoaded;
            InitializeAndLoad();
        }

        private void InitializeAndLoad()
        {            
            // A plug-in start while the constructor's load is still running leaves that load to
            // finish.
            if (worker.IsBusy)
                return;
            IsBackForward = -1;
            objUserNavigationHistory = UserNavigationHistory.GetInstance();
            // Each call replaces the view model, and Current is read on the calling thread, so the
            // view model gets that thread's context.
            objChromaBroadcasterVM = new ChromabroadcasterViewModel(System.Threading.SynchronizationContext.Current);
            this.DataContext = objChromaBroadcasterVM;
            // The device lookup and profile fetch run off the UI thread.
            worker.RunWorkerAsync();
        }

        private void MainControlLoaded(object sender, RoutedEventArgs e)
        {
            SetBottomProductBarText();
            // Removes before adding, so a load after an unload that kept the handler attaches it
            // once.
            UtilityFunctions.LanguageChange -= UtilityFunctionsLanguageChange;
            UtilityFunctions.LanguageChange += UtilityFunctionsLanguageChange;
        }

        #region Set Bottom Product Name
        private void SetBottomProductBarText()
        {
            var app = Application.Current;
            // If the main window has no such text block, the bar text is left unchanged.
            var pName = UtilityFunctions.FindElementByName<TextBlock>(app.MainWindow, "txtProductName");
            if (pName != null)
            {
                // Tab 0 shows the apps resource; any other index, including -1, shows the module
                // name. A missing resource gives null text.
                if (TbPluginSubMenu.SelectedIndex == 0)
                {
                    pName.Text = Application.Current.TryFindResource("ChromaApps")?.ToString();
                }
                else
                {
                    pName.Text = Application.Current.TryFindResource(Constants.IXTELIN_CHROMABROADCASTER_MODULE)?.ToString();
                }


            }
        }
        #endregion

        private void MainControlUnloaded(object sender, RoutedEventArgs e)
        {
            // While the flag is set, this unload only clears it and skips all teardown below, so
            // the view model and its clients stay alive.
            if (ApplicationSetting.GetApplicationSettingInstance().WindowsHighContrastTheme)
            {   
                ApplicationSetting.GetApplicationSettingInstance().WindowsHighContrastTheme = false;
                return;
            }

            UtilityFunctions.LanguageChange -= UtilityFunctionsLanguageChange;

            // Resetting the view model to -1 first means the tab control's change below does not
            // load any tab.
            if (this.DataContext is ChromabroadcasterViewModel)
                (this.DataContext as ChromabroadcasterViewModel).SelectedTabIndex = -1;
            TbPluginSubMenu.SelectedIndex = -1;
            SwitchOffLightingControl?.Unload();
            LightingEffectsControl?.Unload();
            // Disposes the view model's clients and its connection view model.
            objChromaBroadcasterVM.UnLoadedCommand.Execute(null);
        }

        private void UtilityFunctionsLanguageChange()
        {
            LightingEffectsControl.OnLoad();
            SetBottomProductBarText();
        }

        public void InitializePlugin()
        {
            InitializeAndLoad();
        }

        private void WorkerDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The first plugged device with the matching product ID becomes current; any
                // exception in these steps is logged and the remaining steps are skipped.
                ApplicationSetting._instance.CurrentDevice = ApplicationSetting._instance.PlugedDevices.FirstOrDefault(x => x.Product_ID == ChromaBroadcasterProductID).ConvertToDeviceInfo();
                // The client is disposed right after the single profile lookup.
                using (ProfileControllerClient profileClient = new ProfileControllerClient())
                {
                    ApplicationSetting._instance.ActiveProfile = profileClient.GetActiveProfileByDeviceHandle(ApplicationSetting._instance.CurrentDevice.Handle);
                }
                // Invoke runs the lambda on the UI thread but returns once it first awaits, so app
                // initialization can still be running when the next lines execute.
                Dispatcher.Invoke(async () =>
                {
                    LightingEffectsControl.DataContext = this.objChromaBroadcasterVM.LightingDataContext;
                    await ChromaApps.InitializeChromaApps();
                });
                // Index 0 notifies but loads nothing in the view model.
                this.objChromaBroadcasterVM.SelectedTabIndex = 0;
                LightingEffectsControl.OnLoad();
                SwitchOffLightingControl.OnLoad();                    
            }
            catch (Exception ex)
            {
                RzLogger.WriteLine("Exception:" + ex);
            }
        }

        public int IsBackForward
        {
            get { return isBackForward; }
            set { isBackForward = value; }
        }

        /// <summary>
        /// Tab selection change event occurs
        /// </summary>
        private void TbPluginSubMenuSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection must differ from the view model's index, so the change that mirrors
            // the view model's own value is not handled twice.
            if (sender is TabControl && (sender as TabControl).SelectedIndex != -1
                  && (this.DataContext as ChromabroadcasterViewModel)?.SelectedTabIndex != (sender as TabControl)?.SelectedIndex)
            {
                // Setting the view model index can re-raise selection; the flag blocks re-entry,
                // and is cleared even when an exception below leaves the handler.
                if (isLoading)
                    return;

                isLoading = true;
                try
                {
                    UpdatePluginHistory();

                    string tabItemName = (TbPluginSubMenu.SelectedItem as TabItem).Name;
                    if (tabItemName == TabApps.Name)
                    {
                        this.ChromaApps.UpdateSelectedViewOptionLanguage();
                    }

                    (this.DataContext as ChromabroadcasterViewModel).SelectedTabIndex = (sender as TabControl).SelectedIndex;

                    SetBottomProductBarText();
                }
                finally
                {
                    isLoading = false;
                }
            }
        }

        
        /// <summary>
        /// Update Navigation History
        /// </summary>
        private void UpdatePluginHistory()
        {
            try
            {
                TabItem selectedTabItem = TbPluginSubMenu.SelectedItem as TabItem;
                UserNavigationModel objNavigationHistory = new UserNavigationModel();
                // Takes the first key whose value is 21, or the default when no entry matches.
                objNavigationHistory.MenuItem = UtilityFunctions.pluginListDictionary.Where(p => p.Value == 21).Select(p => p.Key).FirstOrDefault();
                objNavigationHistory.SubMenuItem = selectedTabItem.Header.ToString();
                objNavigationHistory.SubMenuItemIndex = TbPluginSubMenu.SelectedIndex;
                objNavigationHistory.IsCurrent = true;
                objNavigationHistory.DeviceName = Constants.IXTELIN_CHROMABROADCASTER_MODULE;
                objUserNavigationHistory.IsHistoryUpdate = false;
                UtilityFunctions.TraceAndUpdateUserNavigationHistory(objNavigationHistory, IsBackForward);
                // Reset after each update, so a back or forward value applies to one history entry
                // only.
                IsBackForward = -1;

            }
            catch (Exception ex)
            {
                // The device name is empty in this log when no current device was set.
                RzLogger.WriteLogs("Device Name: " + ApplicationSetting.GetApplicationSettingInstance().CurrentDevice?.Name + Environment.NewLine + "Stack Trace: " + Environment.NewLine + ex.StackTrace.ToString());
            }
        }

        public int SelectedTab
        {
            set
            {
                // Changing the index raises the selection handler, which records history and
                // updates the view model.
                TbPluginSubMenu.SelectedIndex = value;
            }
        }

        public bool IsMouseDown { get; set; }

        public bool IsMouseUp { get; set; }


        public bool IsFirstRun { get; set; }

        public string SelectedGrid { set { } }
    }
}
