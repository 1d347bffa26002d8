/*
 * Shows the Chroma apps and games list from a view model, with filter options, title search, a
 * three-page intro carousel, a details panel and a right-click enable/disable popup. Loaded builds
 * the SDK client and the view model through ReInitializeVariables, and Unloaded disposes both.
 * When the view model raises ChromaAppsLoaded, SetViewOptionsAndCheckbox restores the filter
 * controls from ApplicationSetting and runs viewOptions_Click. viewOptions_Click copies every
 * AllChromaApps entry into GetChromaApps.ChromaApplications, narrows that list by type and enabled
 * state, saves the settings and binds the list box. The search box filters that narrowed list, and
 * the popup handlers are attached to the main window only while the view-options popup is open.
 */
using System;
using System.Linq;
using System.Windows;
using ChromaApps.ViewModelLib;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ChromaApps.ModelLib;
using Contract.ChromaSDKLib;
using System.Windows.Input;
using ChromaConnect.Common;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Logging;

namespace ChromaAppsControlLib
{
    /// <summary>
    /// Interaction logic for ChromaAppsControl.xaml
    /// </summary>
    public partial class ChromaAppsControl : UserControl
    {
        #region Variable Declaration

        /// <summary>
        /// Null before the first Loaded and after each Unloaded; Loaded reads that null to decide
        /// whether the list must be loaded again, and the context menu sends app state through it.
        /// </summary>
        private ChromaSDKClient chromaSDKClient;
        /// <summary>
        /// Serves as DataContext and holds both AllChromaApps, the full list, and
        /// GetChromaApps.ChromaApplications, the filtered copies shown in the list box.
        /// </summary>
        private ChromaAppsVM ObjChromaAppsVM;

        /// <summary>
        /// Set by MainWindow_PreviewMouseDown before any click arrives; while true, the next
        /// viewOptionsBtn_Click only clears it and returns without opening the popup.
        /// </summary>
        private bool ignorePopupClick;

        #endregion

        #region Constructor

        /// <summary>
        /// Loaded and Unloaded can each fire more than once as the control leaves and re-enters the
        /// visual tree, so the setup is kept in those handlers rather than here.
        /// </summary>
        public ChromaAppsControl()
        {
            InitializeComponent();

            Loaded += ChromaAppsControl_Loaded;
            Unloaded += ChromaAppsControl_Unloaded;
        }

        /// <summary>
        /// Runs the whole filter pass, so the list box stays empty until the view model reports
        /// that its apps are loaded.
        /// </summary>
        private void ObjChromaAppsVM_ChromaAppsLoaded()
        {
            SetViewOptionsAndCheckbox();
        }

        #endregion

        #region Event Function

        private void ChromaAppsControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The view model works through this client, so it is released with it.
            ObjChromaAppsVM?.Dispose();
            // Setting the field to null is the signal that ChromaAppsControl_Loaded and
            // ReInitializeVariables use to rebuild the client and the view model.
            chromaSDKClient?.Dispose();
            chromaSDKClient = null;

            // LanguageChange is reached through the type name, so it is static; removing the
            // handler stops an unloaded control from being kept alive and updated.
            UtilityFunctions.LanguageChange -= UtilityFunctions_LanguageChange;
        }
        /// <summary>
        /// On the first Loaded both fields are null, so reload is false and no load starts here;
        /// the public InitializeChromaApps performs that first load.
        /// </summary>
        private async void ChromaAppsControl_Loaded(object sender, RoutedEventArgs e)
        {
            // After an unload the view model is built again with a new client, so it loads its list.
            bool reload = chromaSDKClient == null && ObjChromaAppsVM != null;
            ReInitializeVariables();
            if (reload)
            {
                await ObjChromaAppsVM.InitilizeChromaApps();
            }
        }

        /// <summary>
        /// Called on every Loaded and from InitializeChromaApps. The client is rebuilt here because
        /// Unloaded disposes it, and the view model, released with it, is built again with the new
        /// one, with DataContext and the ChromaAppsLoaded subscription.
        /// </summary>
        private void ReInitializeVariables()
        {
            if (chromaSDKClient == null)
            {
                chromaSDKClient = new ChromaSDKClient();
                // Clearing the view model forces the next block to build one around the new
                // client.
                ObjChromaAppsVM = null;
            }
            if (ObjChromaAppsVM == null)
            {
                // SynchronizationContext.Current is read on the thread that calls this method,
                // which is the UI thread for Loaded.
                ObjChromaAppsVM = new ChromaAppsVM(System.Threading.SynchronizationContext.Current, chromaSDKClient, ApplicationEventsClient.getInstance(),
                                                   new ChromaConnect.Common.Logger(),
                                                   new ChromaConnectCommon.ProcessLauncher(),
                                                   new ChromaConnect.Common.UtilityFunction());
                // The handler is attached only to a newly built view model, so one view model
                // never gets it twice.
                ObjChromaAppsVM.ChromaAppsLoaded += ObjChromaAppsVM_ChromaAppsLoaded;
                DataContext = ObjChromaAppsVM;
            }
            UtilityFunctions.LanguageChange -= UtilityFunctions_LanguageChange;
            // Removing before adding keeps exactly one subscription, because this method runs on
            // every Loaded and on every InitializeChromaApps call.
            UtilityFunctions.LanguageChange += UtilityFunctions_LanguageChange;
            // Each pass returns the carousel to page one and closes the details panel, which also
            // clears the list selection.
            ShowFirstPageBydefault();
            CloseSelectedAppInfo();
        }

        private void UtilityFunctions_LanguageChange()
        {
            UpdateSelectedViewOptionLanguage();
        }

        /// <summary>
        /// The label key follows the checked radio button, and English text is used only when the
        /// culture is exactly "en-US". If no radio button is checked, the text stays as it is.
        /// First throws when the key is missing from the dictionary.
        /// </summary>
        public void UpdateSelectedViewOptionLanguage()
        {
            if(allRB.IsChecked==true)
            {
                if(ApplicationSetting.GetApplicationSettingInstance().CurrentCulture == "en-US")
                {
                    viewOptionsTxtBlock.Text = ApplicationSetting.GetApplicationSettingInstance().EnglishDictionary.Where(x => x.Key == "optionAll").First().Value;
                }
                else
                {
                    viewOptionsTxtBlock.Text = ApplicationSetting.GetApplicationSettingInstance().OthersDictionary.Where(x => x.Key == "optionAll").First().Value;
                }
            }
            else if (appsRB.IsChecked == true)
            {
                if (ApplicationSetting.GetApplicationSettingInstance().CurrentCulture == "en-US")
                {
                    viewOptionsTxtBlock.Text = ApplicationSetting.GetApplicationSettingInstance().EnglishDictionary.Where(x => x.Key == "optionApps").First().Value;
                }
                else
                {
                    viewOptionsTxtBlock.Text = ApplicationSetting.GetApplicationSettingInstance().OthersDictionary.Where(x => x.Key == "optionApps").First().Value;
                }
            }
            else if(gamesRB.IsChecked==true)
            {
                if (ApplicationSetting.GetApplicationSettingInstance().CurrentCulture == "en-US")
                {
                    viewOptionsTxtBlock.Text = ApplicationSetting.GetApplicationSettingInstance().EnglishDictionary.Where(x => x.Key == "optionGames").First().Value;
                }
                else
                {
                    viewOptionsTxtBlock.Text = ApplicationSetting.GetApplicationSettingInstance().OthersDictionary.Where(x => x.Key == "optionGames").First().Value;
                }
            }
        }

        /// <summary>
        /// firstPage is shown here without collapsing the others, and the two MoveToLeft calls then
        /// step back. From page three, the first call moves to page two and the second to page one.
        /// From page two, the first call reaches page one and the second does nothing.
        /// </summary>
        private void ShowFirstPageBydefault()
        {
            firstPage.Visibility = Visibility.Visible;
            moveLeft.IsEnabled = false;
            firstEllipse.IsEnabled = true;
            secEllipse.IsEnabled = false;
            thirdEllipse.IsEnabled = false;
            moveRight.IsEnabled = true;

            MoveToLeft();
            MoveToLeft();
        }

        /// <summary>
        /// After ReInitializeVariables the view model is sure to exist; once loading completes, its
        /// ChromaAppsLoaded event triggers SetViewOptionsAndCheckbox.
        /// </summary>
        public async Task InitializeChromaApps()
        {
            ReInitializeVariables();
            await ObjChromaAppsVM.InitilizeChromaApps();
        }

        private void SetViewOptionsAndCheckbox()
        {
            // Only "All", "Apps" and "Games" are matched; any other stored value leaves the radio
            // buttons as the XAML set them.
            if (ApplicationSetting.GetApplicationSettingInstance().ChromaAppsFilterValue == "All")
            {
                allRB.IsChecked = true;
            }
            else if (ApplicationSetting.GetApplicationSettingInstance().ChromaAppsFilterValue == "Apps")
            {
                appsRB.IsChecked = true;
            }
            else if (ApplicationSetting.GetApplicationSettingInstance().ChromaAppsFilterValue == "Games")
            {
                gamesRB.IsChecked = true;
            }

            disabledCB.IsChecked = ApplicationSetting.GetApplicationSettingInstance().ShowDisabledApps;
            compatibleCB.IsChecked = ApplicationSetting.GetApplicationSettingInstance().ShowCompatibleApps;

            // The click handler reads neither sender nor e, so calling it with nulls reapplies the
            // filter and writes the current choices back to the settings.
            viewOptions_Click(null, null);
        }
            #endregion Event Function

            #region Control Event Function

            //Show HIde the Popup to the Button

        private void viewOptionsBtn_Click(object sender, RoutedEventArgs e)
        {
            // When a press on the main window has set the flag, this click only resets it and
            // leaves the popup closed.
            if (ignorePopupClick == true)
            {
                ignorePopupClick = false;
                return;
            }
            if (!popupViewOptions.IsOpen)
            {
                popupViewOptions.IsOpen = true;
                // With StaysOpen true the popup does not close by itself on an outside click; the
                // main-window PreviewMouseDown and Deactivated handlers close it, and
                // ClosePopupAndUnRegisterEvent detaches them again.
                popupViewOptions.StaysOpen = true;
                Application.Current.MainWindow.PreviewMouseDown += MainWindow_PreviewMouseDown;
                Application.Current.MainWindow.Deactivated += MainWindow_Deactivated;
            }
        }

        /// <summary>
        /// Switching away from the window closes the popup and detaches both main-window handlers.
        /// </summary>
        private void MainWindow_Deactivated(object sender, EventArgs e)
        {
            ClosePopupAndUnRegisterEvent();
        }

        /// <summary>
        /// PreviewMouseDown tunnels from the window down, so this runs before the pressed element
        /// handles the press. It sets ignorePopupClick first and closes the popup in every case.
        /// </summary>
        private void MainWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement source = e.OriginalSource as FrameworkElement;
            ignorePopupClick = false;
            if (source != null)
            {
                // For a part inside a ToggleButton's template, the flag is true unless that
                // ToggleButton's Tag is "IsViewPopupElement". Any other FrameworkElement sets the
                // flag only when its own Tag is that string, and a source that is not a
                // FrameworkElement leaves it false.
                if (source.TemplatedParent != null)
                {
                    if (source.TemplatedParent is ToggleButton toggleButton)
                    {
                        ignorePopupClick = toggleButton.Tag?.ToString() == "IsViewPopupElement" ? false : true;
                    }
                }
                else if (source is TextBlock)
                {
                    ignorePopupClick = source.Tag?.ToString() == "IsViewPopupElement";
                }
                else
                {
                    ignorePopupClick = source.Tag?.ToString() == "IsViewPopupElement";
                }
            }

            ClosePopupAndUnRegisterEvent();
        }

        private void ClosePopupAndUnRegisterEvent()
        {
            // Invoke runs the block synchronously on the control's dispatcher thread. Removing a
            // handler that was never attached does nothing, so this is harmless when the popup was
            // not opened.
            Dispatcher.Invoke(() =>
            {
                popupViewOptions.IsOpen = false;
                Application.Current.MainWindow.PreviewMouseDown -= MainWindow_PreviewMouseDown;
                Application.Current.MainWindow.Deactivated -= MainWindow_Deactivated;
            });
        }

        private void MoveToLeftPage_Click(object sender, RoutedEventArgs e)
        {
            MoveToLeft();
        }

        /// <summary>
        /// The pages act as a three-step state machine: moveLeft is disabled on page one, moveRight
        /// on page three, and the enabled ellipse marks the current page. On page one nothing
        /// changes.
        /// </summary>
        private void MoveToLeft()
        {
            if (secPage.Visibility == Visibility.Visible)
            {
                firstPage.Visibility = Visibility.Visible;
                thirdPage.Visibility = Visibility.Collapsed;
                secPage.Visibility = Visibility.Collapsed;
                firstEllipse.IsEnabled = true;
                secEllipse.IsEnabled = false;
                thirdEllipse.IsEnabled = false;
                moveLeft.IsEnabled = false;
                moveRight.IsEnabled = true;
            }
            else if (thirdPage.Visibility == Visibility.Visible)
            {
                secPage.Visibility = Visibility.Visible;
                thirdPage.Visibility = Visibility.Collapsed;
                firstPage.Visibility = Visibility.Collapsed;
                firstEllipse.IsEnabled = false;
                secEllipse.IsEnabled = true;
                thirdEllipse.IsEnabled = false;
                moveRight.IsEnabled = true;
                moveLeft.IsEnabled = true;
            }
        }
        private void MoveToRightPage_Click(object sender, RoutedEventArgs e)
        {
            // On page three neither branch matches, so nothing changes; moveRight is already
            // disabled there.
            if (firstPage.Visibility == Visibility.Visible)
            {
                firstPage.Visibility = Visibility.Collapsed;
                thirdPage.Visibility = Visibility.Collapsed;
                secPage.Visibility = Visibility.Visible;
                firstEllipse.IsEnabled = false;
                secEllipse.IsEnabled = true;
                thirdEllipse.IsEnabled = false;
                moveLeft.IsEnabled = true;
                moveRight.IsEnabled = true;
            }
            else if (secPage.Visibility == Visibility.Visible)
            {
                secPage.Visibility = Visibility.Collapsed;
                thirdPage.Visibility = Visibility.Visible;
                firstPage.Visibility = Visibility.Collapsed;
                firstEllipse.IsEnabled = false;
                secEllipse.IsEnabled = false;
                thirdEllipse.IsEnabled = true;
                moveRight.IsEnabled = false;
                moveLeft.IsEnabled = true;
            }
        }

        //Click The ListBox Item to Show the Supported Devices Panel

        private void chromaAppsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when CloseSelectedAppInfo sets SelectedIndex to -1, and this
            // guard keeps the details panel closed in that case.
            if (((ListBox)sender).SelectedItem != null)
            {
                chromaAppsBorder.Visibility = Visibility.Collapsed;
                startInfogrid.Visibility = Visibility.Collapsed;
                enableAppsBorder.Visibility = Visibility.Visible;
                itemDescriptionPanel.Visibility = Visibility.Visible;
                // Both panels bind to the selected ChromaApp, which is one of the filtered copies
                // and not the AllChromaApps entry.
                enableAppsBorder.DataContext = (ChromaApp)((ListBox)sender).SelectedItem;
                itemDescriptionPanel.DataContext = (ChromaApp)((ListBox)sender).SelectedItem;
            }
        }

        //Close the Button to Close the Devices Supported Panel

        private void AppInfoCloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing the panel clears the list selection; IsSelected is then cleared on the
            // ChromaApp that is the button's DataContext.
            CloseSelectedAppInfo();
            ((ChromaApp)(((Button)sender).DataContext)).IsSelected = false;
        }

        private void CloseSelectedAppInfo()
        {
            enableAppsBorder.Visibility = Visibility.Collapsed;
            itemDescriptionPanel.Visibility = Visibility.Collapsed;

            chromaAppsBorder.Visibility = Visibility.Visible;
            startInfogrid.Visibility = Visibility.Visible;
            // Setting -1 raises SelectionChanged with a null SelectedItem, which the selection
            // handler ignores.
            chromaAppsListBox.SelectedIndex = -1;
        }


        //Search box logic
        private void searchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The match ignores case because both sides are upper-cased, and empty text matches
            // every title because Contains of an empty string is true. The search covers only the
            // list already narrowed by the view options. For example, "rA" matches the title
            // "Aurora".
            if (ObjChromaAppsVM.GetChromaApps.ChromaApplications.Where(x => x.Title.ToUpper().Contains(searchBox.Text.ToUpper())).Count() == 0)
            {
                chromaAppsListBox.Visibility = Visibility.Collapsed;
                noAppFoundPanel.Visibility = Visibility.Visible;
            }
            else
            {
                chromaAppsListBox.Visibility = Visibility.Visible;
                noAppFoundPanel.Visibility = Visibility.Collapsed;
                // ItemsSource becomes a LINQ query rather than the collection itself, and
                // viewOptions_Click sets it back to the collection.
                chromaAppsListBox.ItemsSource = ObjChromaAppsVM.GetChromaApps.ChromaApplications.Where(x => x.Title.ToUpper().Contains(searchBox.Text.ToUpper()));
            }
        }

        //View Options

        private void viewOptions_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the text first runs searchBox_TextChanged, so the list rebuilt below is not
            // shown through an old search.
            searchBox.Text = string.Empty;
            if (allRB.IsChecked == true)
            {
                ApplicationSetting.GetApplicationSettingInstance().ChromaAppsFilterValue = "All";
                // Convert.ToBoolean of a null bool? gives false, so an indeterminate checkbox is
                // saved as false.
                ApplicationSetting.GetApplicationSettingInstance().ShowDisabledApps = Convert.ToBoolean(disabledCB.IsChecked);
                ApplicationSetting.GetApplicationSettingInstance().ShowCompatibleApps = Convert.ToBoolean(compatibleCB.IsChecked);
                if(ApplicationSetting.GetApplicationSettingInstance().CurrentCulture == "en-US")
                {
                    viewOptionsTxtBlock.Text = ApplicationSetting.GetApplicationSettingInstance().EnglishDictionary.Where(x => x.Key == "optionAll").First().Value;
                }
                else
                {
                    viewOptionsTxtBlock.Text = ApplicationSetting.GetApplicationSettingInstance().OthersDictionary.Where(x => x.Key == "optionAll").First().Value;
                }
                // Every entry is copied into a new ChromaApp, so the shown items are separate
                // objects from AllChromaApps; that is why DisableApp_MouseLeftButtonDown updates
                // both.
                ObjChromaAppsVM.GetChromaApps.ChromaApplications.Clear();
                for (var i = 0; i < ObjChromaAppsVM.AllChromaApps.Count; i++)
                {
                    var temp = new ChromaApp();
                    temp.AppType = ObjChromaAppsVM.AllChromaApps[i].AppType;
                    temp.Description = ObjChromaAppsVM.AllChromaApps[i].Description;
                    temp.Developer = ObjChromaAppsVM.AllChromaApps[i].Developer;
                    temp.Enabled = ObjChromaAppsVM.AllChromaApps[i].Enabled;
                    temp.ExePath = ObjChromaAppsVM.AllChromaApps[i].ExePath;
                    temp.Id = ObjChromaAppsVM.AllChromaApps[i].Id;
                    temp.Title = ObjChromaAppsVM.AllChromaApps[i].Title;
                    temp.WebSite = ObjChromaAppsVM.AllChromaApps[i].WebSite;
                    temp.AppColor = ObjChromaAppsVM.AllChromaApps[i].AppColor;
                    temp.AppLogo = ObjChromaAppsVM.AllChromaApps[i].AppLogo;
                    if (ObjChromaAppsVM.AllChromaApps[i].SupportedDeviceTypes != null)
                    {
                        for (var j = 0; j < ObjChromaAppsVM.AllChromaApps[i].SupportedDeviceTypes.Count; j++)
                        {
                            temp.SupportedDeviceTypes.Add(ObjChromaAppsVM.AllChromaApps[i].SupportedDeviceTypes[j]);
                        }
                    }
                    ObjChromaAppsVM.GetChromaApps.ChromaApplications.Add(temp);
                }
                // Only an explicit false drops disabled apps; an indeterminate checkbox keeps
                // them, because comparing a null bool? with false gives false.
                if (disabledCB.IsChecked == false)
                {
                    // The filter replaces the collection instead of changing it, so ItemsSource
                    // must be set again at the end of this handler.
                    ObjChromaAppsVM.GetChromaApps.ChromaApplications = new System.Collections.ObjectModel.ObservableCollection<ChromaApp>(ObjChromaAppsVM.GetChromaApps.ChromaApplications.Where(x => x.Enabled == true));
                }
            }
            else if (appsRB.IsChecked == true)
            {
                ApplicationSetting.GetApplicationSettingInstance().ChromaAppsFilterValue = "Apps";
                ApplicationSetting.GetApplicationSettingInstance().ShowDisabledApps = Convert.ToBoolean(disabledCB.IsChecked);
                ApplicationSetting.GetApplicationSettingInstance().ShowCompatibleApps = Convert.ToBoolean(compatibleCB.IsChecked);
                if (ApplicationSetting.GetApplicationSettingInstance().CurrentCulture == "en-US")
                {
                    viewOptionsTxtBlock.Text = ApplicationSetting.GetApplicationSettingInstance().EnglishDictionary.Where(x => x.Key == "optionApps").First().Value;
                }
                else
                {
                    viewOptionsTxtBlock.Text = ApplicationSetting.GetApplicationSettingInstance().OthersDictionary.Where(x => x.Key == "optionApps").First().Value;
                }
                ObjChromaAppsVM.GetChromaApps.ChromaApplications.Clear();
                for (var i = 0; i < ObjChromaAppsVM.AllChromaApps.Count; i++)
                {
                    var temp = new ChromaApp();
                    temp.AppType = ObjChromaAppsVM.AllChromaApps[i].AppType;
                    temp.Description = ObjChromaAppsVM.AllChromaApps[i].Description;
                    temp.Developer = ObjChromaAppsVM.AllChromaApps[i].Developer;
                    temp.Enabled = ObjChromaAppsVM.AllChromaApps[i].Enabled;
                    temp.ExePath = ObjChromaAppsVM.AllChromaApps[i].ExePath;
                    temp.Id = ObjChromaAppsVM.AllChromaApps[i].Id;
                    temp.Title = ObjChromaAppsVM.AllChromaApps[i].Title;
                    temp.WebSite = ObjChromaAppsVM.AllChromaApps[i].WebSite;
                    temp.AppColor = ObjChromaAppsVM.AllChromaApps[i].AppColor;
                    temp.AppLogo = ObjChromaAppsVM.AllChromaApps[i].AppLogo;

                    if (ObjChromaAppsVM.AllChromaApps[i].SupportedDeviceTypes != null)
                    {
                        for (var j = 0; j < ObjChromaAppsVM.AllChromaApps[i].SupportedDeviceTypes.Count; j++)
                        {
                            temp.SupportedDeviceTypes.Add(ObjChromaAppsVM.AllChromaApps[i].SupportedDeviceTypes[j]);
                        }
                    }
                    ObjChromaAppsVM.GetChromaApps.ChromaApplications.Add(temp);
                }
                // Example: if AllChromaApps holds an enabled application, a disabled application
                // and an enabled game, this step keeps the two applications, and with Disabled
                // unchecked the next step leaves one.
                ObjChromaAppsVM.GetChromaApps.ChromaApplications = new System.Collections.ObjectModel.ObservableCollection<ChromaApp>(ObjChromaAppsVM.GetChromaApps.ChromaApplications.Where(x => x.AppType == ApplicationType.Application));
                if (disabledCB.IsChecked == false)
                {
                    ObjChromaAppsVM.GetChromaApps.ChromaApplications = new System.Collections.ObjectModel.ObservableCollection<ChromaApp>(ObjChromaAppsVM.GetChromaApps.ChromaApplications.Where(x => x.Enabled == true));
                }
            }
            else if (gamesRB.IsChecked == true)
            {
                ApplicationSetting.GetApplicationSettingInstance().ChromaAppsFilterValue = "Games";
                ApplicationSetting.GetApplicationSettingInstance().ShowDisabledApps = Convert.ToBoolean(disabledCB.IsChecked);
                ApplicationSetting.GetApplicationSettingInstance().ShowCompatibleApps = Convert.ToBoolean(compatibleCB.IsChecked);
                if (ApplicationSetting.GetApplicationSettingInstance().CurrentCulture == "en-US")
                {
                    viewOptionsTxtBlock.Text = ApplicationSetting.GetApplicationSettingInstance().EnglishDictionary.Where(x => x.Key == "optionGames").First().Value;
                }
                else
                {
                    viewOptionsTxtBlock.Text = ApplicationSetting.GetApplicationSettingInstance().OthersDictionary.Where(x => x.Key == "optionGames").First().Value;
                }
                ObjChromaAppsVM.GetChromaApps.ChromaApplications.Clear();
                for (var i = 0; i < ObjChromaAppsVM.AllChromaApps.Count; i++)
                {
                    var temp = new ChromaApp();
                    temp.AppType = ObjChromaAppsVM.AllChromaApps[i].AppType;
                    temp.Description = ObjChromaAppsVM.AllChromaApps[i].Description;
                    temp.Developer = ObjChromaAppsVM.AllChromaApps[i].Developer;
                    temp.Enabled = ObjChromaAppsVM.AllChromaApps[i].Enabled;
                    temp.ExePath = ObjChromaAppsVM.AllChromaApps[i].ExePath;
                    temp.Id = ObjChromaAppsVM.AllChromaApps[i].Id;
                    temp.Title = ObjChromaAppsVM.AllChromaApps[i].Title;
                    temp.WebSite = ObjChromaAppsVM.AllChromaApps[i].WebSite;
                    temp.AppColor = ObjChromaAppsVM.AllChromaApps[i].AppColor;
                    temp.AppLogo = ObjChromaAppsVM.AllChromaApps[i].AppLogo;

                    if (ObjChromaAppsVM.AllChromaApps[i].SupportedDeviceTypes != null)
                    {
                        for (var j = 0; j < ObjChromaAppsVM.AllChromaApps[i].SupportedDeviceTypes.Count; j++)
                        {
                            temp.SupportedDeviceTypes.Add(ObjChromaAppsVM.AllChromaApps[i].SupportedDeviceTypes[j]);
                        }
                    }
                    ObjChromaAppsVM.GetChromaApps.ChromaApplications.Add(temp);
                }
                // Same order as the Apps branch: the copies are filtered by type first, then by
                // enabled state.
                ObjChromaAppsVM.GetChromaApps.ChromaApplications = new System.Collections.ObjectModel.ObservableCollection<ChromaApp>(ObjChromaAppsVM.GetChromaApps.ChromaApplications.Where(x => x.AppType == ApplicationType.Game));
                if (disabledCB.IsChecked == false)
                {
                    ObjChromaAppsVM.GetChromaApps.ChromaApplications = new System.Collections.ObjectModel.ObservableCollection<ChromaApp>(ObjChromaAppsVM.GetChromaApps.ChromaApplications.Where(x => x.Enabled == true));
                }
            }
            // Called once, after all three settings for the chosen branch have been written.
            UtilityFunctions.UpdateSetting();
            // The list box is rebound because the collection may have been replaced by the filters
            // above.
            chromaAppsListBox.ItemsSource = ObjChromaAppsVM.GetChromaApps.ChromaApplications;
            RzLogger.WriteLine("ChromaApps UI Completed");
        }


        #endregion Control Event Function

        #region Context Menu
        private void chromaAppGrid_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // First throws if the grid has no child popup named "popupRightClick", so the null
            // check below does not cover that case.
            Popup popup = ((Grid)sender).Children.OfType<Popup>().Where(p => p.Name == "popupRightClick").First();

            if (popup != null)
            {
                if (popup.DataContext != null)
                {
                    // The text is the "Disable" or "Enable" application resource followed by the
                    // title; for example, an enabled app titled "Aurora" reads as the Disable
                    // resource then "Aurora". If the resource is missing, TryFindResource returns
                    // null and only the title is shown.
                    if (((ChromaApp)popup.DataContext).Enabled == true)
                    {
                        ((TextBlock)(((Border)popup.Child)).Child).Text =$"{Application.Current.TryFindResource("Disable")} {((ChromaApp)popup.DataContext).Title}";
                    }
                    else
                    {
                        ((TextBlock)(((Border)popup.Child)).Child).Text = $"{Application.Current.TryFindResource("Enable")} {((ChromaApp)popup.DataContext).Title}";
                    }
                    popup.IsOpen = true;
                }
            }
            // Marking the event handled stops the right-click from bubbling past this grid.
            e.Handled = true;
        }

        /// <summary>
        /// Toggles Enabled on the displayed copy, then on the AllChromaApps entry with the same Id,
        /// then sends the new state to the SDK by Id. A list shown with Disabled unchecked keeps the
        /// disabled row until the filter is applied again.
        /// </summary>
        private void DisableApp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (((ChromaApp)((Border)sender).DataContext).Enabled == true)
            {
                ((ChromaApp)((Border)sender).DataContext).Enabled = false;
                // The first AllChromaApps entry with the same Id is updated; if none exists, only
                // the shown copy and the SDK get the new state.
                if (ObjChromaAppsVM.AllChromaApps.Where(x => x.Id == ((ChromaApp)((Border)sender).DataContext).Id).FirstOrDefault() != null)
                {
                    ObjChromaAppsVM.AllChromaApps.Where(x => x.Id == ((ChromaApp)((Border)sender).DataContext).Id).FirstOrDefault().Enabled = false;
                }
                chromaSDKClient.SetAppState(((ChromaApp)((Border)sender).DataContext).Id, false);

            }
            else
            {
                ((ChromaApp)((Border)sender).DataContext).Enabled = true;
                if (ObjChromaAppsVM.AllChromaApps.Where(x => x.Id == ((ChromaApp)((Border)sender).DataContext).Id).FirstOrDefault() != null)
                {
                    ObjChromaAppsVM.AllChromaApps.Where(x => x.Id == ((ChromaApp)((Border)sender).DataContext).Id).FirstOrDefault().Enabled = true;
                }
                chromaSDKClient.SetAppState(((ChromaApp)((Border)sender).DataContext).Id, true);
            }
            // The Border is the popup's Child, so its Parent is the popup that the right-click
            // opened; closing it and marking the event handled ends the click here.
            var popup = (Popup)((Border)sender).Parent;
            if (popup != null)
            {
                popup.IsOpen = false;
            }
            e.Handled = true;
        }

        #endregion
    }
}
