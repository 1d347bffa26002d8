/*
 * Presents broadcaster state to a bound UI: it reads the global enabled flag and the app list from
 * a client, keeps an observable app list in step with it, and sends user toggles back. OnLoad is
 * the central path. The constructor runs it once, and every status event from the hub runs it
 * again. Each run re-attaches the hub handler, rebuilds the commands and starts the hub. App list
 * changes are sent to the UI context, and each app's broadcasting status is then fetched on a
 * background task.
 */
using ChromaBroadcaster.ModelLib;
using ChromaConnect.Common;
using Contract.ChromaBroadcasterLib;
using Newtonsoft.Json;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Common.Interfaces;
using Ixtelin.Synapse3.ViewModelCommon;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ChromaBroadcasterApp = ChromaBroadcaster.ModelLib.ChromaBroadcasterApp;

namespace ChromaBroadcaster.ViewModelLib
{
    public class ChromaConnectViewModel : ObservableObjectModel, IDisposable
    {
        /// <summary>
        /// Static, so loads from every instance of this view model go through one shared lock, one
        /// at a time.
        /// </summary>
        private static readonly object SyncRoot = new object();
        private Urls _urlObj;
        private IChromaBroadcasterClient chromaBroadcasterClient;
        private IChromaBroadcasterHub chromaBroadcasterHubClient;
        private ChromaConnectCommon.IProcessLauncher processLauncher;
        private ILogger Logger = null;
        /// <summary>
        /// The context whose thread owns AppList; changes to the collection are sent through it.
        /// </summary>
        private SynchronizationContext uiContext;
        private ObservableCollection<ChromaBroadcasterApp> appList = null;
        private bool isChromaBroadcasterEnabled;
        public ICommand ChromaConnectStateChangedCommand { get; set; }
        public ICommand ChromaConnectAppStateChangedCommand { get; set; }
        public ICommand OpenSupportedDevicesCommand { get; set; }

        public ObservableCollection<ChromaBroadcasterApp> AppList
        {
            get
            {
                return appList;
            }

            set
            {
                appList = value;
                OnPropertyChanged("AppList");
            }
        }

        public bool IsChromaBroadcasterEnabled
        {
            get
            {
                return isChromaBroadcasterEnabled;
            }

            set
            {
                isChromaBroadcasterEnabled = value;
                OnPropertyChanged("IsChromaBroadcasterEnabled");
            }
        }

        public ChromaConnectViewModel(SynchronizationContext uiContext, ILogger logger, ChromaConnectCommon.IProcessLauncher processLauncher, IChromaBroadcasterClient chromaBroadcasterClient, IChromaBroadcasterHub chromaBroadcasterHubClient)
        {
            this.uiContext = uiContext;
            appList = new ObservableCollection<ChromaBroadcasterApp>();
            this.Logger = logger;
            this.processLauncher = processLauncher;
            this.chromaBroadcasterClient = chromaBroadcasterClient;
            this.chromaBroadcasterHubClient = chromaBroadcasterHubClient;
            // This runs before Urls.json is read, so the first load happens while the URL object
            // is still unset; nothing on the load path reads it.
            OnLoad();
            try
            {
                // Location is the assembly's file path, so the .. segment steps from the file name
                // to its folder, which resolves to Urls.json beside the assembly.
                _urlObj = JsonConvert.DeserializeObject<Urls>(File.ReadAllText(Path.Combine(Assembly.GetExecutingAssembly().Location, @"../Urls.json")));
            }
            catch (Exception ex)
            {
                // Any read or parse failure is logged and leaves an empty Urls, so the
                // supported-devices URL can be null.
                Logger.WriteLine($"Exception reading Urls.json {ex}");
                _urlObj = new Urls();
            }

        }

        private async void Initialize()
        {
            // Removing the handler before adding it keeps a single subscription, even though every
            // OnLoad calls this method again.
            chromaBroadcasterHubClient.OnChromaBroadcasterStatusChanged -= OnChromaBroadcasterStatusChanged;
            chromaBroadcasterHubClient.OnChromaBroadcasterStatusChanged += OnChromaBroadcasterStatusChanged;
            ChromaConnectStateChangedCommand = new RelayCommand(OnChromaConnectStateChanged);
            ChromaConnectAppStateChangedCommand = new RelayCommand(OnChromaConnectAppStateChanged);
            OpenSupportedDevicesCommand = new RelayCommand(OnOpenSupportedDevices);
            // Because the method is async void, OnLoad regains control at the first incomplete
            // await, so Start can still be running after the lock is released.
            await chromaBroadcasterHubClient.Start();
        }

        private void OnOpenSupportedDevices(object obj)
        {
            // The null-conditional covers a Urls.json whose content deserializes to null.
            processLauncher.Start(_urlObj?.ChromaConnectUrl);
        }

        private void OnChromaBroadcasterStatusChanged(ChromaBroadcasterStatus obj)
        {
            // The status payload is ignored; the whole state is read again, and the returned task
            // is discarded.
            OnLoad();
        }

        private async void OnChromaConnectStateChanged(object obj)
        {
            // This sends the property's current value, so the binding must have updated
            // IsChromaBroadcasterEnabled before the command runs.
            await chromaBroadcasterClient.SetChromaBroadcasterGlobalEnabledAsync(IsChromaBroadcasterEnabled);
        }

        private async void OnChromaConnectAppStateChanged(object obj)
        {
            try
            {
                // The call is awaited inside try, so failures, including a bad command parameter,
                // are logged instead of escaping the async void handler.
                await ChromaConnectAppStateChanged(obj);
            }
            catch (Exception ex)
            {
                Logger.WriteLine($"Exception in ChromaConnectAppStateChanged {ex}");
            }
        }

        private Task ChromaConnectAppStateChanged(object obj)
        {
            // The parameter must be a boxed uint; a boxed int or any other type throws
            // InvalidCastException here, which the caller logs.
            var chromaApp = AppList.FirstOrDefault(x => x.Id == (uint)obj);
            if (chromaApp == null)
            {
                Logger.WriteLine("No App found for id:" + obj);
                return Task.CompletedTask;
            }
            // The synchronous client call runs on the thread pool. IsEnabled maps to State 1 or 0,
            // matching the State == 1 test that OnLoad uses for the global flag.
            return Task.Run(() => chromaBroadcasterClient.SetChromaBroadcasterApp(new Contract.ChromaBroadcasterLib.ChromaBroadcasterApp()
            {
                ID = chromaApp.Id,
                Name = chromaApp.AppName,
                IsBroadcasting = chromaApp.IsAppBroadcasting,
                Path = chromaApp.AppPath,
                State = chromaApp.IsEnabled ? (uint)1 : (uint)0
            }));
        }

        public Task OnLoad()
        {
            try
            {
                Contract.ChromaBroadcasterLib.ChromaBroadcaster chromaBroadcaster;
                // The lock is released before the UI thread is waited on below, so a load running
                // there cannot wait for it while this one waits for the UI thread.
                lock (SyncRoot)
                {
                    Initialize();
                    chromaBroadcaster = chromaBroadcasterClient.GetChromaBroadcaster();
                }
                if (chromaBroadcaster == null)
                {
                    Logger.WriteLine("chromaBroadcaster is null from api");
                    return null;
                }
                // Only State 1 counts as enabled; any other value reads as disabled.
                IsChromaBroadcasterEnabled = chromaBroadcaster.State == 1;
                // Send blocks until the UI thread has run this, because the bound collection
                // must be changed there.
                uiContext.Send(_ =>
                {
                    chromaBroadcaster.Apps.ForEach(app =>
                    {
                        // Apps are only added, never updated or removed. For example, if the list
                        // holds ID 3 and the API returns 3 and 5 with 5's file present, only 5 is
                        // added. An app whose file is missing is skipped.
                        if (!AppList.Any(x => x.Id.Equals(app.ID)) && File.Exists(app.Path))
                        {
                            AppList.Add(new ChromaBroadcasterApp(app));
                        }
                    });
                }, null);
                // The task is started here and returned so callers can observe it; it completes
                // when every status has been read. A null return means the state could not be
                // read.
                Task<Task> processing = new Task<Task>(async () =>
                {
                    // ToList takes a snapshot, so changes to the collection during the awaits
                    // cannot break the enumeration. Statuses are queried one app at a time, by
                    // name, and are set off the UI thread.
                    foreach (ChromaBroadcasterApp x in appList.ToList())
                    {
                        x.IsAppBroadcasting = await chromaBroadcasterClient.GetBroadcastingStatus(x.AppName);
                    }
                });
                processing.Start();
                // Unwrap gives a task that finishes when the inner async lambda finishes, not when
                // it first yields.
                return processing.Unwrap();
            }
            catch (Exception ex)
            {
                Logger.WriteLine($"Exception in OnLoad method {ex}");
                return null;
            }
        }

        public void Dispose()
        {
            chromaBroadcasterClient?.Dispose();
            // Detaching the handler stops hub events from running OnLoad again on a disposed
            // instance.
            chromaBroadcasterHubClient.OnChromaBroadcasterStatusChanged -= OnChromaBroadcasterStatusChanged;
        }
    }
}
