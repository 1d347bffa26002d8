/*
 * Mirrors the Chroma SDK's list of registered applications into a bindable collection for a WPF
 * list, and exposes commands to toggle single apps or the whole feature, reorder apps by drag and
 * drop, and open links through a process launcher. Construction stores the injected services,
 * subscribes to two application events, makes sure a color info file exists and reads link targets
 * from Urls.json. InitilizeChromaApps clears both lists, fetches the SDK list and refills
 * AllChromaApps with apps whose executable exists. Two flags, IgnoreAppUpdateEvent and
 * isCallbackFromUIAction, suppress the SDK update callback when the change came from this view
 * model. Dispose releases the SDK client and detaches the event handlers.
 */
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Common.Interfaces;
using Ixtelin.Synapse3.ViewModelCommon;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using LightingStudio.WPF.DragDrop;
using ChromaApps.ModelLib;
using Contract.ChromaSDKLib;
using Newtonsoft.Json;
using ChromaConnect.Common;
using ChromaConnectCommon;

namespace ChromaApps.ViewModelLib
{
    public class ChromaAppsVM : ObservableObjectModel, IDropTarget, IDisposable
    {
        #region Member Variables
        /// <summary>
        /// Used for every read and write of app state, list order and global state. Initialize
        /// creates a new ChromaSDKClient when null was passed in, and Dispose sets it back to null.
        /// </summary>
        private IChromaSDKClient _chromaSdkClient = null;
        /// <summary>
        /// Link targets for the Open commands. After Initialize it is never null, because a read or
        /// parse failure falls back to an empty Urls.
        /// </summary>
        private Urls _urlObj;
        /// <summary>
        /// Backing field for GetChromaApps. Its ChromaApplications list is the order source that
        /// Drop uses.
        /// </summary>
        private ChromaAppsModel objChromaApps;
        /// <summary>
        /// Backing field for IsDragButtonPressed. DragOver and Drop read and write the field
        /// directly, so those writes raise no PropertyChanged.
        /// </summary>
        private bool isDragButtonPressed;
        private ObservableCollection<ChromaApp> allChromaApps;
        /// <summary>
        /// Path of ChromaAppsColorInfo.txt under the UI settings folder. Initialize creates the
        /// file empty when it is missing.
        /// </summary>
        private string chromaAppsColorInfoFile;
        /// <summary>
        /// Set by EnableAppToggle before its SDK call, so the next OnChromSDKAppUpdated callback is
        /// swallowed and clears the flag instead of reloading the list.
        /// </summary>
        private bool isCallbackFromUIAction;
        private IApplicationEventsClient _applicationEventsClient = null;
        /// <summary>
        /// UI thread context. Reloads and the ChromaAppsLoaded event are marshalled onto it.
        /// </summary>
        private SynchronizationContext uiContext;
        private ILogger _logger;
        private IProcessLauncher _processLauncher;
        private IUtilityFunction _utilityFunction;
        #endregion

        #region Events

        /// <summary>
        /// Raised on the UI context after InitilizeChromaApps has refilled AllChromaApps, and only
        /// when the SDK returned a non-null application list.
        /// </summary>
        public event Action ChromaAppsLoaded;

        #endregion

        #region Property for Commands

        public System.Windows.Input.ICommand NavigateHyperlinkCommand { get; set; }
        public ICommand OpenProfilesCommand { get; set; }
        public ICommand OpenGamesCommand { get; set; }
        public ICommand OpenAppsCommand { get; set; }
        public ICommand OpenChromaWorkShopCommand { get; set; }
        public ICommand DragPreviewLeftButtonDownCommand { get; set; }
        public ICommand ChromaAppsToggleCommand { get; set; }
        public ICommand EnableAppToggleCommand { get; set; }
        #endregion


        /// <summary>
        /// Dependencies are stored before Initialize runs, because Initialize uses the events
        /// client, the utility function and the logger. The app list is not loaded here;
        /// InitilizeChromaApps has to be called separately.
        /// </summary>
        public ChromaAppsVM(SynchronizationContext uiContext, IChromaSDKClient chromaSDKClient, IApplicationEventsClient applicationEvent, ILogger logger, IProcessLauncher processLauncher, IUtilityFunction utilityFunction)
        {
            _logger = logger;
            _processLauncher = processLauncher;
            _applicationEventsClient = applicationEvent;
            _chromaSdkClient = chromaSDKClient;
            _utilityFunction = utilityFunction;
            this.uiContext = uiContext;
            Initialize();
            InitializeCommands();

        }

        /// <summary>
        /// Initialize Commands
        /// </summary>
        private void InitializeCommands()
        {
            NavigateHyperlinkCommand = new RelayCommand(OnHyperLinkExecute);
            OpenProfilesCommand = new RelayCommand(OpenProfiles);
            OpenAppsCommand = new RelayCommand(OpenApps);
            OpenGamesCommand = new RelayCommand(OpenGames);
            OpenChromaWorkShopCommand = new RelayCommand(OpenWorkShop);
            DragPreviewLeftButtonDownCommand = new RelayCommand(DragPreviewLeftButtonDown);
            ChromaAppsToggleCommand = new RelayCommand(ChrromaAppsToggle);
            EnableAppToggleCommand = new RelayCommand(EnableAppToggle);

        }

        /// <summary>
        /// Toggle the application to change its enable status
        /// </summary>
        /// <param name="obj"></param>
        private void EnableAppToggle(object obj)
        {
            // The command parameter must be a ChromaApp; anything else is logged and ignored.
            var toggledApp = obj as ChromaApp;
            if (toggledApp == null)
            {
                _logger.Error("Exception: App is null");
                return;
            }
            // Set before the SDK call so that the update callback triggered by SetAppState does
            // not reload the list.
            isCallbackFromUIAction = true;
            // Matches by Id ignoring case and copies the toggled Enabled value onto the listed
            // entry before pushing it to the SDK.
            var appTobeChanged = AllChromaApps.FirstOrDefault(x => x.Id.Equals(toggledApp.Id, StringComparison.InvariantCultureIgnoreCase));
            if (appTobeChanged == null)
            {
                _logger.Error("Exception: App does not exist in list");
                return;
            }
            appTobeChanged.Enabled = toggledApp.Enabled;
            _chromaSdkClient.SetAppState(toggledApp.Id, toggledApp.Enabled);
        }

        /// <summary>
        /// Toggle enable/disable status of ChromaApps Plugin
        /// </summary>
        /// <param name="obj"></param>
        private async void ChrromaAppsToggle(object obj)
        {
            // Sends whatever GlobalEnabled holds when the command runs; nothing in this handler
            // flips the value.
            await _chromaSdkClient.SetGlobalState(GetChromaApps.GlobalEnabled);
        }

        /// <summary>
        /// Called when there is drag process started in list
        /// </summary>
        /// <param name="obj"></param>
        private void DragPreviewLeftButtonDown(object obj)
        {
            // Goes through the property so the UI is notified. DragOver only offers a move while
            // this is true.
            IsDragButtonPressed = true;
        }

        /// <summary>
        /// Open ChromaWorkShop
        /// </summary>
        /// <param name="obj"></param>
        private void OpenWorkShop(object obj)
        {
            // Each Open command passes a URL from Urls.json, or the default property value of an
            // empty Urls, straight to the process launcher.
            _processLauncher.Start(_urlObj?.WorkShopUrl);
        }

        /// <summary>
        /// Open Chroma Games URL in Browser
        /// </summary>
        /// <param name="obj"></param>
        private void OpenGames(object obj)
        {
            _processLauncher.Start(_urlObj?.GamesUrl);
        }

        /// <summary>
        /// Open Chroma Apps URL in Browser
        /// </summary>
        /// <param name="obj"></param>
        private void OpenApps(object obj)
        {
            _processLauncher.Start(_urlObj?.WorkShopAppsUrl);
        }

        /// <summary>
        /// Open Chroma Profile URL in browser
        /// </summary>
        /// <param name="obj"></param>
        private void OpenProfiles(object obj)
        {
            _processLauncher.Start(_urlObj?.WorkShopProfilesUrl);
        }

        /// <summary>
        /// Intialization of all the variables
        /// </summary>
        private void Initialize()
        {
            // Keeps the client non-null when the caller passed null.
            _chromaSdkClient = _chromaSdkClient ?? new ChromaSDKClient();
            // Both handlers can trigger a list reload; Dispose removes them.
            _applicationEventsClient.OnChromSDKAppUpdated += OnChromSDKAppUpdated;
            _applicationEventsClient.OnAppNotify += _applicationEventsClient_OnAppNotify;
            objChromaApps = new ChromaAppsModel();
            isDragButtonPressed = false;
            allChromaApps = new ObservableCollection<ChromaApp>();
            chromaAppsColorInfoFile = System.IO.Path.Combine(_utilityFunction.GetUISettingsPath(), "ChromaAppsColorInfo.txt");
            if (!File.Exists(chromaAppsColorInfoFile))
            {
                // File.Create returns an open stream, so it is disposed at once to release the
                // handle and leave an empty file behind.
                File.Create(chromaAppsColorInfoFile).Dispose();
            }
            try
            {

                // The assembly file path is used as if it were a folder. For example,
                // "<dir>\Lib.dll" combined with "../Urls.json" gives "<dir>\Lib.dll\../Urls.json",
                // which resolves to "<dir>\Urls.json" beside the assembly.
                _urlObj = JsonConvert.DeserializeObject<Urls>(File.ReadAllText(System.IO.Path.Combine(Assembly.GetExecutingAssembly().Location, "../Urls.json")));
            }
            catch (Exception ex)
            {
                // If the file is missing or malformed, this is logged and an empty Urls is used, so
                // the Open commands pass whatever the default property values are.
                _logger.Error("Exception: " + Environment.NewLine + ex.ToString());
                _urlObj = new Urls();
            }
        }

        /// <summary>
        /// Set only around SetAppList in Drop, so an update callback that arrives while it is true
        /// does not reload the list.
        /// </summary>
        public bool IgnoreAppUpdateEvent { get; set; }

        /// <summary>
        /// Property to hold all ChromaApps which are all synced according to ChromaApplications Property
        /// </summary>
        public ObservableCollection<ChromaApp> AllChromaApps
        {
            // Drop and InitilizeChromaApps change this collection in place, so only replacing the
            // whole collection raises this property's change notification.
            get { return allChromaApps; }
            set
            {
                allChromaApps = value;
                OnPropertyChanged("AllChromaApps");
            }
        }

        /// <summary>
        /// Property to hold complete information of ChromaSDK
        /// This property has GlobalState: True/False which hold toggle information of app on or off
        /// ChromaApplications: List of ChromaApps which are loaded in chroma studio UI 
        /// </summary>
        public ChromaAppsModel GetChromaApps
        {
            get { return objChromaApps; }
            set
            {
                objChromaApps = value;
                OnPropertyChanged("GetChromaApps");
            }
        }

        /// <summary>
        /// Property to check whether drag process should continue OR stop
        /// </summary>
        public bool IsDragButtonPressed
        {
            get
            {
                return isDragButtonPressed;
            }
            set
            {
                isDragButtonPressed = value;
                OnPropertyChanged("IsDragButtonPressed");
            }
        }

        /// <summary>
        /// Logic to place drag element accordingly
        /// </summary>
        /// <param name="dropInfo"></param>
        public void DragOver(IDropInfo dropInfo)
        {
            // A move with an insert marker is offered only after DragPreviewLeftButtonDown.
            // Otherwise dropInfo is left untouched.
            if (isDragButtonPressed)
            {
                dropInfo.Effects = DragDropEffects.Move;
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
            }
        }

        /// <summary>
        /// Assigning Image and color from executable file path
        /// </summary>
        /// <param name="app"></param>
        public void AssignImageandColor(ChromaApp app)
        {
            try
            {
                // ExtractAssociatedIcon throws for a missing file. The catch below then leaves
                // AppLogo unset, and the caller still adds the app.
                using (var icon = Icon.ExtractAssociatedIcon(app.ExePath))
                using (var image = icon.ToBitmap())
                {
                    app.AppLogo = BitmapToImageSource(image);
                    _logger.WriteLine($"Chroma Apps:{app.ExePath} and logo is {app.AppLogo}");
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception: " + Environment.NewLine + ex.ToString());
            }
        }

        /// <summary>
        /// Logic to Execute hyperlink
        /// </summary>
        /// <param name="obj">Uri of hyperlink</param>
        private void OnHyperLinkExecute(object obj)
        {
            try
            {
                string url = obj?.ToString();

                if (String.IsNullOrEmpty(url))
                {
                    _logger.Error("Uri is null, cannot navigate");
                    return;
                }

                // Is Email Address
                if (System.Text.RegularExpressions.Regex.IsMatch(url, @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$"))
                {
                    var mailto = "mailto:" + url;
                    _processLauncher.Start(mailto);
                }
                else
                {
                    _processLauncher.Start(url);
                }
            }
            catch (Exception ex)
            {
                // Launcher failures are logged and not passed back to the command.
                _logger.Error("Exception has been caught", ex);
            }
        }

        /// <summary>
        /// Converting Bitmap to Image
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        private BitmapImage BitmapToImageSource(Bitmap bitmap)
        {
            // The GDI bitmap is encoded as BMP into memory and then decoded as a WPF image. OnLoad
            // reads the whole stream during EndInit, so the stream can be disposed afterwards.
            // Freeze makes the image usable from other threads.
            BitmapImage bitmapimage = new BitmapImage();
            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                memory.Position = 0;

                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();
                bitmapimage.Freeze();
                memory.Flush();
            }
            return bitmapimage;
        }

        /// <summary>
        /// Drop Completed after Dragging
        /// </summary>
        /// <param name="dropInfo"></param>
        public void Drop(IDropInfo dropInfo)
        {
            // Ends the drag through the field, so no PropertyChanged is raised.
            isDragButtonPressed = false;
            var sourceItem = dropInfo.Data as ChromaApp;
            var targetItem = dropInfo.TargetItem as ChromaApp;
            // Reordering happens only when both the dragged data and the drop target are ChromaApp
            // instances.
            if (sourceItem != null && targetItem != null)
            {
                var sourceIndex = GetChromaApps.ChromaApplications.IndexOf(sourceItem);
                var targetIndex = GetChromaApps.ChromaApplications.IndexOf(targetItem);
                if (sourceIndex != targetIndex)
                {
                    // Moving down inserts after the target first, so the source index is
                    // unchanged, then removes the source. For example, [A,B,C,D] with A(0) dropped
                    // on C(2): insert at 3 gives [A,B,C,A,D], and RemoveAt(0) gives [B,C,A,D].
                    if (sourceIndex < targetIndex)
                    {
                        GetChromaApps.ChromaApplications.Insert(targetIndex + 1, sourceItem);
                        GetChromaApps.ChromaApplications.RemoveAt(sourceIndex);
                    }
                    else
                    {
                        // Moving up inserts at the target, which pushes the source one place
                        // later. For example, [A,B,C,D] with D(3) dropped on B(1): insert at 1
                        // gives [A,D,B,C,D], and RemoveAt(4) gives [A,D,B,C].
                        var removeIndex = sourceIndex + 1;
                        // CHROMA-32607 Added condition to avoid exception IndexOutOfRangeException. 
                        if ((GetChromaApps.ChromaApplications.Count + 1) > removeIndex)
                        {
                            GetChromaApps.ChromaApplications.Insert(targetIndex, sourceItem);
                            GetChromaApps.ChromaApplications.RemoveAt(removeIndex);
                        }
                    }

                    // The new order is sent to the SDK as a list of Ids.
                    var idList = GetChromaApps.ChromaApplications.Select(i => i.Id).ToList();

                    IgnoreAppUpdateEvent = true;
                    _chromaSdkClient.SetAppList(idList);
                    IgnoreAppUpdateEvent = false;
                    // Sorting is done here internally instead of SetAppList event call from the backend. This will remove latency and improve performance in triggering event.
                    var chromaSDK = _chromaSdkClient.GetListSync();
                    _logger.WriteLine("chromaSDK.ChromaApplications.Count" + chromaSDK?.ChromaApplications?.Count);
                    if (chromaSDK != null && chromaSDK.ChromaApplications != null)
                    {
                        // Walks the SDK order and moves each matching AllChromaApps entry to the
                        // same index. Here Ids are compared case-sensitively. Apps that are not
                        // listed give index -1 and are skipped. For example, AllChromaApps [A,B,C]
                        // with SDK order [B,A,C]: at i=0, B moves from 1 to 0, giving [B,A,C], and
                        // the later steps find everything in place.
                        for (int i = 0; i < chromaSDK.ChromaApplications.Count; i++)
                        {
                            var replaceitem = AllChromaApps.FirstOrDefault(x => x.Id.Equals(chromaSDK.ChromaApplications[i].Id));
                            var currentIndex = AllChromaApps.IndexOf(replaceitem);
                            if (currentIndex >= 0 && currentIndex != i && i < AllChromaApps.Count)
                            {
                                AllChromaApps.RemoveAt(currentIndex);
                                AllChromaApps.Insert(i, replaceitem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Callback function when the Chroma SDK app list changes
        /// </summary>
        /// <returns></returns>
        private Task OnChromSDKAppUpdated()
        {
            // When suppressed, this returns null rather than a Task. The UI-action flag is cleared
            // after swallowing one callback, while IgnoreAppUpdateEvent is left as it is.
            if (IgnoreAppUpdateEvent || isCallbackFromUIAction)
            {
                if (isCallbackFromUIAction)
                {
                    isCallbackFromUIAction = false;
                }
                return null;
            }
            return Task.Run(() =>
            {
                // The async lambda runs as async void. Send returns at the lambda's first await,
                // so the returned Task completes before the reload has finished.
                uiContext.Send((async (d) => { await InitilizeChromaApps(); }), null);
            });
        }

        /// <summary>
        /// Logic to initialize all the ChromaApps with ChromaAppsModel and assign it to single object
        /// </summary>
        public async Task InitilizeChromaApps()
        {
            // Both lists are emptied before the fetch, but only AllChromaApps is refilled below.
            AllChromaApps.Clear();
            GetChromaApps.ChromaApplications.Clear();
            _logger.WriteLine($"ChromaApps Backend GetList() Called");
            var chromaSDK = await _chromaSdkClient.GetList();
            _logger.WriteLine($"ChromaApps Backend GetList() Completed");
            if (chromaSDK != null)
            {
                // Updated only when the SDK returns a result. On null, the earlier values stay
                // even though the lists were already cleared.
                GetChromaApps.GlobalEnabled = chromaSDK.GlobalEnabled;
                GetChromaApps.Device = chromaSDK.Device;

                if (chromaSDK.ChromaApplications != null)
                {
                    _logger.WriteLine($"ChromaApps List Start" + chromaSDK.ChromaApplications.Count);
                    for (int i = 0; i < chromaSDK.ChromaApplications.Count; i++)
                    {
                        var chromaApp = new ChromaApp();
                        chromaApp.AppType = chromaSDK.ChromaApplications[i].AppType;
                        chromaApp.Description = chromaSDK.ChromaApplications[i].Description;
                        chromaApp.Developer = chromaSDK.ChromaApplications[i].Developer;
                        chromaApp.Enabled = chromaSDK.ChromaApplications[i].Enabled;
                        chromaApp.ExePath = chromaSDK.ChromaApplications[i].ExePath;
                        chromaApp.Id = chromaSDK.ChromaApplications[i].Id;
                        chromaApp.Title = chromaSDK.ChromaApplications[i].Title;
                        chromaApp.WebSite = chromaSDK.ChromaApplications[i].WebSite;

                        // Skip adding app to list if the file doesnt exit in the updated path. CHROMA-42463
                        if (File.Exists(chromaApp.ExePath))
                        {
                            // Duplicate Ids, compared ignoring case, are dropped and the first one
                            // wins, so each icon is extracted once.
                            if (!AllChromaApps.Any(x => x.Id.Equals(chromaApp.Id, StringComparison.InvariantCultureIgnoreCase)))
                            {
                                AssignImageandColor(chromaApp);
                                _logger.WriteLine($"ChromaApp => Name: {chromaApp.Title}, Category: {chromaApp.AppType}");
                                AllChromaApps.Add(chromaApp);
                            }
                        }

                    }
                    // The event is raised only when the SDK supplied an application list.
                    this.uiContext.Send((d) =>
                    {
                        ChromaAppsLoaded?.Invoke();
                    }, null);
                    _logger.WriteLine("ChromaApps List End");
                }
            }
        }

        /// <summary>
        /// Only these three exact, case-sensitive notification strings cause a reload; every other
        /// notification is ignored.
        /// </summary>
        private void _applicationEventsClient_OnAppNotify(string obj)
        {
            // Visualizer (Immersive, Spectrum, Lovemoodwall) CHROMA-38054, CHROMA-38313 
            // For StarWars (CHROMA-37252) and Paladins party app we get StartChromaParty or SwitchChromaVisualizer. 
            if (obj == "SwitchChromaVisualizerOn" || obj == "StartChromaParty" || obj == "SwitchChromaVisualizerOff")
            {
                // As in OnChromSDKAppUpdated, the async lambda means Send returns before the
                // reload completes.
                this.uiContext.Send(async (d) => await InitilizeChromaApps(), null);
            }
        }

        /// <summary>
        /// Disposes the SDK client and detaches both handlers so application events no longer reach
        /// this instance.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)_chromaSdkClient)?.Dispose();
            this._chromaSdkClient = null;
            _applicationEventsClient.OnChromSDKAppUpdated -= OnChromSDKAppUpdated;
            _applicationEventsClient.OnAppNotify -= _applicationEventsClient_OnAppNotify;
        }

    }
}
