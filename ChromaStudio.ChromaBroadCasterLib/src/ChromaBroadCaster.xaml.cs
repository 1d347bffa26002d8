/*
 * Draws one broadcaster app as a region control on the studio canvas and keeps each LED path's
 * selection, mapping and effect in attached LED properties. Loaded starts a loop that polls the
 * lighting hub for frames and paints the matching display paths; Unloaded cancels that loop.
 * IntializeDevice must run first: it binds the app, sets regionId and caches selectableLEDs, which
 * the selection, paint-tool, undo/redo and export methods all read. The hit-test methods turn each
 * path's canvas position into the caller's coordinates and then set IsSelected and a z-index: 0
 * for unmapped, 1 for mapped and 2 for selected. The export methods build DeviceInfo records from
 * selected or mapped paths, while the apply methods store a copied effect on paths and fill their
 * paired display path.
 */
namespace ChromaStudio.ChromaBroadCasterLib
{
	#region Namespaces

	using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Threading;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Documents;

    using Ixtelin.Synapse3.Logging;
    using Ixtelin.Synapse3.Common;
    using Ixtelin.Synapse3.CS.Common;
    using Ixtelin.Synapse3.CustomProperties;
    using Ixtelin.Synapse3.ButtonPresets;
    using Ixtelin.Synapse3.PresetGroups;
    using Ixtelin.Synapse3.EffectPropertiesBase;
    using Ixtelin.Synapse3.ChromaStudio.ControlInterface;
    using Ixtelin.Synapse3.ChromaStudioViewModel;
    using Contract.LightingEffectsLib;
    using Contract.Common;
    using Contract.ChromaBroadcasterLib;
    using DeviceInfo = Ixtelin.Synapse3.Common.DeviceInfo;
    #endregion Namespaces

    /// <summary>
    /// Interaction logic for ChromaBroadCaster.xaml
    /// </summary>
    public partial class ChromaBroadCaster : UserControl, ControlInterface, IHueModule
	{

		#region Constants
		/// <summary>
		/// Product ID that marks this control's devices. It filters the view model's connected
		/// devices, guards checkAllSelected, CheckPreset and getQuickSelection, and picks the
		/// plugged device in Test.
		/// </summary>
		const uint ChromaBroadcasterProductId = 770;
        /// <summary>
        /// Only SelectLEDForPaintTool reads this. 0 or 180 puts the wrap-panel offset on the
        /// horizontal axis, and any other value puts it on the vertical axis.
        /// </summary>
        private int rotatedAngle = 0;
        /// <summary>
        /// Stays 0 until IntializeDevice copies the app ID into it. While it is 0, GetFrame returns
        /// at once. AssignEffectToLED, getQuickSelection and GetProperties use it as this control's
        /// key among several region controls of the same product.
        /// </summary>
        private uint regionId = 0;
        /// <summary>
        /// One per instance: unloading an app cancels and disposes its own source, which stops its
        /// frame loop until the next Loaded creates a new one.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Set by IntializeDevice. The status query writes IsBroadcasting onto it, and Test reads
        /// that flag before sending anything.
        /// </summary>
        private ChromaBroadcasterApp chromaBroadcastApp;


        /// <summary>
        /// Hub instance taken once in the constructor. GetFrame uses it on every pass of its loop.
        /// </summary>
        private readonly LightingsHub _lightingClient;
        #endregion Constants

        /// <summary>
        /// Null until IntializeDevice runs, so every method that enumerates it must run after that
        /// call. It holds a deferred Where query, so each enumeration walks the visual tree again
        /// and picks up the current LED paths.
        /// </summary>
        private IEnumerable<System.Windows.Shapes.Path> selectableLEDs = null;

        #region Constructors

        /// <summary>
        /// The frame loop follows the control's time in the visual tree: Loaded starts it and
        /// Unloaded stops it.
        /// </summary>
        public ChromaBroadCaster()
        {
            InitializeComponent();
            _lightingClient = LightingsHub.Instance();
            this.Loaded += DeviceLoaded;
            this.Unloaded += DeviceUnloaded;
		}

        /// <summary>
        /// Cancelling first lets a pending or running GetFrame see the request before the source is
        /// disposed. Setting the field to null makes a second Unloaded do nothing.
        /// </summary>
        private void DeviceUnloaded(object sender, RoutedEventArgs e)
        {
            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource.Dispose();
                _cancellationTokenSource = null;
            }
        }

        private void DeviceLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Replaces whatever source the field held, so each load gets a token that has not
                // been cancelled. The catch below only sees errors raised while scheduling, not
                // errors from the frame loop itself.
                _cancellationTokenSource = new CancellationTokenSource();
                // The task only hops back onto the dispatcher, so GetFrame and every Fill it sets
                // run on the UI thread. The token is taken here, so an unload before the
                // dispatched action runs cancels it. A failing frame call is logged there.
                CancellationToken token = _cancellationTokenSource.Token;
                // Dispatcher.Invoke returns as soon as the async lambda reaches its first await,
                // so this background task ends almost at once while the loop goes on as dispatcher
                // continuations.
                Task.Factory.StartNew(() =>
                {
                    Dispatcher.Invoke(new Action(async () =>
                    {
                        try
                        {
                            await GetFrame(token);
                        }
                        catch (Exception ex)
                        {
                            RzLogger.WriteLine("Exception in GetFrame of Chroma Broadcaster: " + ex);
                        }
                    }));
                });
            }
            catch (Exception ex)
            {
                RzLogger.WriteLine("Exception in Device loaded of Chroma Broadcaster: " + ex);
            }
        }

        /// <summary>
        /// Method to get current effect frame
        /// </summary>
        /// <param name="token">Cancellation Token</param>
        private async Task GetFrame(CancellationToken token)
        {
            // Ends on cancellation, a null DataContext, a regionId of 0, no matching connected
            // device or a null frame. Otherwise it repaints and waits one frame time before the
            // next pass.
            while (true)
            {
                // Cancellation is checked only here. The delay at the bottom is not given the
                // token, so an unload takes effect once the current wait has finished.
                if (this.DataContext == null || token.IsCancellationRequested) { return; }
                if (this.regionId <= 0) { return; }

                // The first connected device entry with this product ID and this control's
                // regionId supplies the frame. Another region's app never paints this control.
                var objConnectedDevice = (this.DataContext as ChromaStudioVM).ChromaConnectedDevices.FirstOrDefault(x => x.Product_ID == ChromaBroadcasterProductId && x.RegionId == this.regionId);
                if (objConnectedDevice == null) { return; }
                var frame = await _lightingClient.GetFrame(objConnectedDevice.ConvertDevice());
                if (frame == null) { RzLogger.WriteLine("ChromaConnect GetFrame: frame is null"); return; }
                foreach (var currFrame in frame)
                {
                    // Picks the display paths, meaning non-LED paths with a tag other than -1,
                    // that sit at the frame cell's row and column. The tree is walked again for
                    // every cell, so the cost grows with cells times paths.
                    var displayPaths = UtilityFunctions.FindVisualChildren<System.Windows.Shapes.Path>(ProductChromaBroadCaster).Where(c => Convert.ToInt16(c.GetValue(LED.TagNumber)) != -1 && !Convert.ToBoolean(c.GetValue(LED.IsLEDProperty)) && Convert.ToInt16(c.GetValue(LED.Row)) == currFrame.Row && Convert.ToInt16(c.GetValue(LED.Column)) == currFrame.Col);
                    
                    if (displayPaths != null && displayPaths.Any())
                    {
                        var colorBrush = new SolidColorBrush();
                        // Alpha is taken from the frame, so a cell with alpha 0 shows as fully
                        // transparent even when its RGB values are non-zero. Only the first
                        // matching path gets the brush.
                        colorBrush.Color = Color.FromArgb(currFrame.Color.Alpha, currFrame.Color.Red, currFrame.Color.Green, currFrame.Color.Blue);
                        displayPaths.FirstOrDefault().Fill = colorBrush;
                    }
                }
                // FrameTime sets the polling rate. A shorter value repaints more often and also
                // walks the tree more often.
                await Task.Delay(Ixtelin.Synapse3.PreviewEffectUtilities.PreviewDelegate.FrameTime);
            }
        }

        #endregion Constructors

        /// <summary>
        /// T is cast through object to ChromaBroadcasterApp, so any other type throws
        /// InvalidCastException. A negative counter skips the name, region, strip and status setup
        /// but still caches selectableLEDs. StripNumber is 1-based: counter 0 gives strip 1.
        /// </summary>
        public void IntializeDevice<T>(int counter, T strip)
        {
            this.chromaBroadcastApp = (ChromaBroadcasterApp)(object)strip;
            if (counter >= 0)
            {
                TextBlock appNameTextBlock = (TextBlock)ProductChromaBroadCaster.FindName("AppName");
                if (appNameTextBlock != null) { appNameTextBlock.Text = this.chromaBroadcastApp.Name; }
                // From here on regionId keys frame lookup, effect assignment and GetDeviceControl
                // matching through GetProperties. An ID that cannot convert to uint throws here,
                // before the status query starts.
                this.regionId = Convert.ToUInt32(this.chromaBroadcastApp.ID);
                this.SetValue(LED.StripNumber, counter + 1);
                this.SetValue(LED.ChromaRegionId, this.regionId);
                // The icon binding is set after the name, so both come from the same app object.
                this.SetImageBasedOnModel(this.chromaBroadcastApp);

                // The broadcasting status is queried off the UI thread. Only the visibility change
                // is marshalled back through the Dispatcher; a failing query is logged.
                var statusTask = new Task(async () =>
                {
                    try
                    {
                        // A new client is made for each initialization. The Task wrapping this
                        // async lambda completes at its first await, so statusTask's own state
                        // does not show when the query finishes.
                        ChromaBroadcasterClient broadcasterClient = new ChromaBroadcasterClient();

                        // Test reads this stored flag later, so the broadcasting state seen there
                        // is the one from this query.
                        this.chromaBroadcastApp.IsBroadcasting = await broadcasterClient.GetBroadcastingStatus(this.chromaBroadcastApp.Name);

                        this.Dispatcher.Invoke(() =>
                        {
                            // The unreachable notice is visible exactly when the app reports that
                            // it is not broadcasting.
                            this.UnReachableText.Visibility = this.chromaBroadcastApp.IsBroadcasting ? Visibility.Collapsed : Visibility.Visible;
                        });
                    }
                    catch (Exception ex)
                    {
                        RzLogger.WriteLine("Exception in broadcasting status of Chroma Broadcaster: " + ex);
                    }
                });
                statusTask.Start();
            }
            // Selectable paths are the LED overlays (IsLEDProperty true) with a tag other than -1.
            // Their display partners are non-LED paths that share the tag, and those partners are
            // what the Fill setters paint.
            selectableLEDs = UtilityFunctions.FindVisualChildren<System.Windows.Shapes.Path>(ProductChromaBroadCaster).Where(c => Convert.ToBoolean(c.GetValue(LED.IsLEDProperty)) && !(Convert.ToInt16(c.GetValue(LED.TagNumber)) == -1));
        }

        /// <summary>
        /// With no AppIcon element the method does nothing. The binding's Source is the path value
        /// itself and no property path is set, so a later change to app.Path is not picked up.
        /// </summary>
        private void SetImageBasedOnModel(ChromaBroadcasterApp app)
        {
            var icon = (Image)this.ProductChromaBroadCaster.FindName("AppIcon");
            if (icon == null)
            {
                return;
            }

            var binding = new Binding();
            binding.Source = app.Path;
            binding.Converter = new IconToImageSourceConverter();
            icon.SetBinding(Image.SourceProperty, binding);
        }

        /// <summary>
        /// Runs only when both the product ID and regionId match the device key. Display paths at
        /// the listed cells get a fill chosen from the effect type and the region colors, unless
        /// preview is on. LED overlays are marked mapped instead. Both kinds get a copy of the
        /// effect.
        /// </summary>
        public void AssignEffectToLED(KeyValuePair<Device, List<DeviceCell>> objSingleDevice, EffectRegion objRegion,
											EffectType objEffectType, Color defaultColor, object effectToBeApplied)
		{
			// The product ID attached property is compared as a double against the device's uint
			// ID. The regionId check keeps other broadcaster regions from taking this effect.
			if (Convert.ToDouble(this.ProductChromaBroadCaster.GetValue(LED.ProductId)) == objSingleDevice.Key.Product_ID &&
                    regionId == objSingleDevice.Key.RegionId)
			{
				// Reads only the direct Children of the product canvas, not nested paths as
				// FindVisualChildren does elsewhere. Paths tagged -1 are excluded.
				var arrPaths = from p in ProductChromaBroadCaster.Children.OfType<System.Windows.Shapes.Path>() where objSingleDevice.Value.Any(q => q.Row == Convert.ToInt32(p.GetValue(LED.Row)) && q.Col == Convert.ToInt32((p.GetValue(LED.Column)))) && !(Convert.ToInt32(p.GetValue(LED.TagNumber)) == -1) select p;
				foreach (System.Windows.Shapes.Path childPath in arrPaths)
                {
					if (!Convert.ToBoolean(childPath.GetValue(LED.IsLEDProperty)))
					{
						if (objRegion.Colors.Count > 0)
						{
							// For STATIC or CIRCULARWIPE with colors: a random-color region gets a
							// fixed fill, a non-blank first color is used as is, and a blank first
							// color falls through to the second entry. That last case expects a
							// second color in the list.
							if (objEffectType == EffectType.STATIC || objEffectType == EffectType.CIRCULARWIPE)
							{
								if (objRegion.RandomColor)
								{
                                    if (!ChromaSettings.IsPreviewEnabled)
                                    {
                                        childPath.Fill = new SolidColorBrush(UtilityFunctions.ConvertStringToColor("#00ff00"));
                                    }
                                }
								else if (!objRegion.Colors[0].IsBlank)
								{
                                    if (!ChromaSettings.IsPreviewEnabled)
                                    {
                                        childPath.Fill = new SolidColorBrush(Color.FromRgb(objRegion.Colors[0].Red, objRegion.Colors[0].Green, objRegion.Colors[0].Blue));
                                    }
                                }
								else
								{
                                    if (!ChromaSettings.IsPreviewEnabled)
                                    {
                                        childPath.Fill = new SolidColorBrush(Color.FromRgb(objRegion.Colors[1].Red, objRegion.Colors[1].Green, objRegion.Colors[1].Blue));
                                    }
                                }
							}
							else if (objRegion.Colors[0].IsBlank)
							{
                                if (!ChromaSettings.IsPreviewEnabled)
                                {
                                    childPath.Fill = new SolidColorBrush(Colors.Transparent);
                                }
                            }
							else
							{
                                if (!ChromaSettings.IsPreviewEnabled)
                                {
                                    childPath.Fill = new SolidColorBrush(Color.FromRgb(objRegion.Colors[0].Red, objRegion.Colors[0].Green, objRegion.Colors[0].Blue));
                                }
                            }
						}
						else if (objEffectType == EffectType.SPECTRUMCYCLING)
						{
                            if (!ChromaSettings.IsPreviewEnabled)
                            {
                                childPath.Fill = new SolidColorBrush(defaultColor);
                            }
                        }
						else if (objEffectType == EffectType.CIRCULARWIPE)
						{
                            if (objRegion.RandomColor && !ChromaSettings.IsPreviewEnabled)
                            {
                                childPath.Fill = new SolidColorBrush(UtilityFunctions.ConvertStringToColor("#00ff00"));
                            }
                        }
						else
						{
                            if (!ChromaSettings.IsPreviewEnabled)
                            {
                                childPath.Fill = new SolidColorBrush(UtilityFunctions.ConvertStringToColor("#474747"));
                            }
                        }
						// The effect is stored whether or not preview is on. Preview only
						// suppresses the fill changes above.
						childPath.SetValue(LED.CurrentEffect, Ixtelin.Synapse3.ChromaStudio.ChromaUtilities.ChromaUtilities.getDeepCopyProperties(effectToBeApplied));
					}
					else
					{
						// Z-index 1 puts mapped overlays above unmapped ones (0) and below
						// selected ones (2), the same ordering the selection methods keep.
						childPath.SetValue(LED.IsMapped, true);
						Canvas.SetZIndex(childPath, 1);
						childPath.SetValue(LED.CurrentEffect, Ixtelin.Synapse3.ChromaStudio.ChromaUtilities.ChromaUtilities.getDeepCopyProperties(effectToBeApplied));
					}
				}
			}
		}

		/// <summary>
		/// Other products return true, so they never block the result. For each connected
		/// broadcaster region, every preset cell that has an LED path must be selected. Cells with
		/// no LED path are ignored. The first unselected one returns false.
		/// </summary>
		public bool checkAllSelected(uint productId, Presets objPreset)
		{
			if (productId != ChromaBroadcasterProductId)
			{
				return true;
			}
			var objConnectedDevices = (DataContext as ChromaStudioVM).ChromaConnectedDevices.Where(x => x.Product_ID == ChromaBroadcasterProductId);
			foreach (DeviceInfo device in objConnectedDevices)
			{
				// This clears the serial number on the DeviceInfo entries held in the view model,
				// not on a copy, before ConvertDevice is called. Test clears the serial in the
				// same way before sending.
				device.Serial_Number = string.Empty;
				// The preset cells are checked on the control found for that region, which may be
				// a different instance from this one.
				var objControl = GetDeviceControl(device.ConvertDevice());
				foreach (DeviceLED objLED in objPreset.LEDs)
				{
					var objPath = UtilityFunctions.FindVisualChildren<System.Windows.Shapes.Path>(objControl).Where(p => Convert.ToInt16(p.GetValue(LED.Row)) == objLED.Row &&
													Convert.ToInt16(p.GetValue(LED.Column)) == objLED.Column && Convert.ToBoolean(p.GetValue(LED.IsLEDProperty))).FirstOrDefault();

					if (objPath != null)
					{
						if (!Convert.ToBoolean(objPath.GetValue(LED.IsSelectedProperty)))
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Returns the first LED path, in tree order, whose rectangle meets selectedArea, or null
		/// if none does. Each rectangle is the caller's left/top origin plus the path's Canvas
		/// position plus, for nested paths, the wrap-panel offset. SelectLED, SelectLEDForPenTool
		/// and SelectLEDForPaintTool repeat the same calculation.
		/// </summary>
		public System.Windows.Shapes.Path CheckClickedLED(double left, double top, Rect selectedArea)
        {
            var allDeviceLED = UtilityFunctions.FindVisualChildren<System.Windows.Shapes.Path>(ProductChromaBroadCaster).Where(c => Convert.ToBoolean(c.GetValue(LED.IsLEDProperty)));
            System.Windows.Shapes.Path path = null;
            foreach (System.Windows.Shapes.Path childPath in allDeviceLED)
            {
                double calculatedTop = 0;
                double calculatedLeft = 0;

                calculatedTop = top + Canvas.GetTop(childPath);
                calculatedLeft = left + Canvas.GetLeft(childPath);

                // Paths inside an inner canvas also need that canvas's position within its
                // WrapPanel. Paths flagged IsParentCanvas sit directly on the outer canvas and
                // need nothing more.
                if (!Convert.ToBoolean((childPath.Parent as Canvas).GetValue(LED.IsParentCanvas)))
                {
                    var relativePoint = (childPath.Parent as Canvas).TransformToAncestor((childPath.Parent as Canvas).Parent as WrapPanel)
                                          .Transform(new Point(0, 0));
                    // Right-to-left panels are mirrored: the path's left becomes panel left +
                    // panel width - relative X - path width. For example, 10 + 200 - 30 - 20 adds
                    // 160.
                    if (((childPath.Parent as Canvas).Parent as WrapPanel).FlowDirection == FlowDirection.RightToLeft)
                    {
                        calculatedLeft += Canvas.GetLeft(((childPath.Parent as Canvas).Parent as WrapPanel).Parent as Canvas) + ((childPath.Parent as Canvas).Parent as WrapPanel).ActualWidth - relativePoint.X - childPath.Width;
                    }
                    else
                    {
                        calculatedLeft += relativePoint.X;
                    }
                }

                var rect = new Rect(calculatedLeft, calculatedTop, childPath.Width, childPath.Height);

                // WPF's IntersectsWith counts touching edges as a hit, so an area that only
                // borders a path still selects it.
                if (selectedArea.IntersectsWith(rect) || rect.Contains(selectedArea))
                {
                    path = childPath;
                    break;
                }
            }
            return path;
		}

		/// <summary>
		/// Sets the same selection value on every tagged LED path: isChecked true clears all of
		/// them, and false selects all of them.
		/// </summary>
		public void CheckEverything(bool isChecked)
		{
			var arrLEDs = UtilityFunctions.FindVisualChildren<System.Windows.Shapes.Path>(ProductChromaBroadCaster).Where(p => Convert.ToInt16(p.GetValue(LED.TagNumber)) != -1 && Convert.ToBoolean(p.GetValue(LED.IsLEDProperty)));
			if (isChecked)
			{
				arrLEDs.ToList().ForEach(p => p.SetValue(LED.IsSelectedProperty, false));
			}
			else
			{
				arrLEDs.ToList().ForEach(p => p.SetValue(LED.IsSelectedProperty, true));
			}
		}

		/// <summary>
		/// Only broadcaster groups are handled. The preset whose name equals the localized
		/// GESTURE_LEFT value acts on every LED and on all other presets. Any other preset acts on
		/// its own cells and then updates the GESTURE_LEFT preset's flag.
		/// </summary>
		public void CheckPreset(Presets selectedPreset, PresetGroup selectedGroup, string presetName, bool isChecked)
		{
			if (selectedGroup.PresetDevice.Product_ID != ChromaBroadcasterProductId)
			{
				return;
			}
			if (isChecked)
			{
				if (presetName != UtilityFunctions.GetLocalizedValue(MouseRegionsTypes.GESTURE_LEFT))
				{
					// Only LED overlays at the preset's cells become selected. Display paths at
					// the same cells also match the query but are skipped below.
					var arrLEDs = UtilityFunctions.FindVisualChildren<System.Windows.Shapes.Path>(ProductChromaBroadCaster).Where(p => selectedPreset.LEDs.Any(q => q.Row == Convert.ToInt32(p.GetValue(LED.Row)) && q.Column == Convert.ToInt32((p.GetValue(LED.Column)))) && !(Convert.ToInt32(p.GetValue(LED.TagNumber)) == -1));
					foreach (System.Windows.Shapes.Path childPath in arrLEDs)
					{
						if (Convert.ToBoolean(childPath.GetValue(LED.IsLEDProperty)))
						{
							childPath.SetValue(LED.IsSelectedProperty, true);
						}
					}
					// If every preset other than this one and the GESTURE_LEFT preset is already
					// selected, the GESTURE_LEFT preset is marked selected too. That line expects
					// the group to contain such a preset.
					bool AllPresetsSelected = true;
					foreach (Presets preset in selectedGroup.PresetsList)
					{
						if (preset.Name != UtilityFunctions.GetLocalizedValue(MouseRegionsTypes.GESTURE_LEFT) && preset.Name != presetName)
						{
							if (!preset.IsSelected)
							{
								AllPresetsSelected = false;
							}
						}
					}
					if (AllPresetsSelected)
					{
						selectedGroup.PresetsList.Where(p => p.Name == UtilityFunctions.GetLocalizedValue(MouseRegionsTypes.GESTURE_LEFT)).FirstOrDefault().IsSelected = true;
					}
				}
				else
				{
					// Selecting the GESTURE_LEFT preset selects every tagged LED and every other
					// preset. The GESTURE_LEFT preset's own flag is not changed here.
					var arrLEDs = UtilityFunctions.FindVisualChildren<System.Windows.Shapes.Path>(ProductChromaBroadCaster).Where(p => Convert.ToInt16(p.GetValue(LED.TagNumber)) != -1 && Convert.ToBoolean(p.GetValue(LED.IsLEDProperty)));
					arrLEDs.ToList().ForEach(p => p.SetValue(LED.IsSelectedProperty, true));
					foreach (Presets preset in selectedGroup.PresetsList)
					{
						if (preset.Name != UtilityFunctions.GetLocalizedValue(MouseRegionsTypes.GESTURE_LEFT))
						{
							preset.IsSelected = true;
						}
					}
				}
			}
			else
			{
				if (presetName != UtilityFunctions.GetLocalizedValue(MouseRegionsTypes.GESTURE_LEFT))
				{
					// Unchecking a preset clears only its LED overlays. The GESTURE_LEFT preset is
					// then unmarked because the full set is no longer selected.
					var arrLEDs = UtilityFunctions.FindVisualChildren<System.Windows.Shapes.Path>(ProductChromaBroadCaster).Where(p => selectedPreset.LEDs.Any(q => q.Row == Convert.ToInt32(p.GetValue(LED.Row)) && q.Column == Convert.ToInt32((p.GetValue(LED.Column)))) && !(Convert.ToInt32(p.GetValue(LED.TagNumber)) == -1));
					arrLEDs.ToList().ForEach(p =>
					{
						if (Convert.ToBoolean(p.GetValue(LED.IsLEDProperty)))
						{
							p.SetValue(LED.IsSelectedProperty, false);
						}
					});
					foreach (Presets preset in selectedGroup.PresetsList)
					{
						if (preset.Name == UtilityFunctions.GetLocalizedValue(MouseRegionsTypes.GESTURE_LEFT))
						{
							preset.IsSelected = false;
						}
					}
				}
				else
				{
					// Unchecking the GESTURE_LEFT preset clears every tagged LED and every other
					// preset.
					var arrLEDs = UtilityFunctions.FindVisualChildren<System.Windows.Shapes.Path>(ProductChromaBroadCaster).Where(p => Convert.ToInt16(p.GetValue(LED.TagNumber)) != -1 && Convert.ToBoolean(p.GetValue(LED.IsLEDProperty)));
					arrLEDs.ToList().ForEach(p => p.SetValue(LED.IsSelectedProperty, false));
					foreach (Presets preset in selectedGroup.PresetsList)
					{
						if (preset.Name != UtilityFunctions.GetLocalizedValue(MouseRegionsTypes.GESTURE_LEFT))
						{
							preset.IsSelected = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Only selected tagged paths are reset. The empty string is the no-effect marker that the
		/// other methods test with ToString and GetType. A mapped path that is not selected keeps
		/// its effect.
		/// </summary>
		public void ClearEffects()
        {
            var arrLEDs = UtilityFunctions.FindVisualChildren<System.Windows.Shapes.Path>(ProductChromaBroadCaster).Where(z => Convert.ToInt16(z.GetValue(LED.TagNumber)) != -1);
            arrLEDs.ToList().ForEach(c =>
            {
                if (Convert.ToBoolean(c.GetValue(LED.IsSelectedProperty)))
                {
                    c.SetValue(LED.CurrentEffect, string.Empty);
                    c.SetValue(LED.IsSelectedProperty, false);
                    c.SetValue(LED.IsMapped, false);
                    if (Convert.ToBoolean(c.GetValue(LED.IsLEDProperty)))
                    {
                        if (!ChromaSettings.IsPreviewEnabled)
                        {
                            // The path to repaint is the last one, in tree order, that shares the
                            // LED's row, column and tag. The pairing of an LED with its display
                            // path rests on those three values.
                            var defLED = UtilityFunctions.FindVisualChildren<System.Windows.Shapes.Path>(ProductChromaBroadCaster).Where(q => Convert.ToInt32(q.GetValue(LED.Column)) == Convert.ToInt32(c.GetValue(LED.Column)) && Convert.ToInt32(q.GetValue(LED.Row)) == Convert.ToInt32(c.GetValue(LED.Row)) && Convert.ToInt32(q.GetValue(LED.TagNumber)) == Convert.ToInt32(c.GetValue(LED.TagNumber))).LastOrDefault();
                            defLED.Fill = new SolidColorBrush(UtilityFunctions.ConvertStringToColor("#474747"));
                        }
                    }
                }
            });
        }

		/// <summary>
		/// Returns the same four cells whatever objDevice is: row 0, columns 0 to 3, all
		/// transparent. These match the row-0 columns 1 to 3 that
		/// AddAdditionalLEDsForChromaConnectApp appends.
		/// </summary>
		public List<DeviceLED> GetAllLEDs(DeviceInfo objDevice)
		{
			List<DeviceLED> arrLEDs = new List<DeviceLED>();
			arrLEDs.Add(new DeviceLED(0, 0, Colors.Transparent));
			arrLEDs.Add(new DeviceLED(0, 1, Colors.Transparent));
			arrLEDs.Add(new DeviceLED(0, 2, Colors.Transparent));
			arrLEDs.Add(new DeviceLED(0, 3, Colors.Transparent));
			return arrLEDs;
		}

		/// <summary>
		/// Reads the effect of the first selected path in tree order only, even when several are
		/// selected. An empty-string effect gives null, and anything else is cast to
		/// EffectPropertiesBase.
		/// </summary>
		public EffectPropertiesBase getSelectedLEDEffect()
		{
			List<System.Windows.Shapes.Path> selectedLEDs = UtilityFunctions.FindVisualChildren<System.Windows.Shapes.Path>(ProductChromaBroadCaster).ToList().FindAll(p => Convert.ToBoolean(p.GetValue(LED.IsSelectedProperty)));
			if (selectedLEDs.Count() > 0 && selectedLEDs[0].GetValue(LED.CurrentEffect).ToString() != string.Empty)
			{
				return (EffectPropertiesBase)selectedLEDs[0].GetValue(LED.CurrentEffect);
			}
			return null;
		}

		/// <summary>
		/// Returns null when no path is selected or mapped. Selected paths export appliedEffect.
		/// Mapped paths that are not selected export their own stored effect, but only when a
		/// non-LED path shares their tag. Each exported cell is followed by three extra cells.
		/// Example: one selected path at (0,0) yields (0,0) with appliedEffect, then (0,1), (0,2)
		/// and (0,3) with that path's stored effect.
		/// </summary>
		public DeviceInfo getSelectedLightZones(object appliedEffect)
		{
			DeviceInfo objZone = null;

			// This filter does not check IsLEDProperty, so display paths that carry the selected
			// or mapped flags are exported as well.
			var arrLEDs = UtilityFunctions.FindVisualChildren<System.Windows.Shapes.Path>(ProductChromaBroadCaster).ToList().Where(c => Convert.ToBoolean(c.GetValue(LED.IsSelectedProperty)) || Convert.ToBoolean(c.GetValue(LED.IsMapped)));

			if (arrLEDs.Count() > 0)
			{
				objZone = new DeviceInfo();
				// These IDs pass through Convert.ToUInt16, which throws OverflowException for
				// values above 65535.
				objZone.Product_ID = (uint)Convert.ToUInt16(this.ProductChromaBroadCaster.GetValue(LED.ProductId));
				objZone.Edition_ID = (uint)Convert.ToUInt16(this.GetValue(LED.EditionID));
				objZone.Handle = Convert.ToInt64(this.ProductChromaBroadCaster.GetValue(LED.ProductHandle));
				objZone.Type = (uint)Convert.ToUInt16(this.ProductChromaBroadCaster.GetValue(LED.ProductType));
				objZone.Name = this.ProductChromaBroadCaster.GetValue(LED.ProductName).ToString();
				objZone.LEDs = new List<DeviceLED>();
                objZone.RegionId = this.regionId;

                foreach (System.Windows.Shapes.Path objSingleLED in arrLEDs)
				{
					if (Convert.ToBoolean(objSingleLED.GetValue(LED.IsSelectedProperty)))
					{
						// The casts to int unbox Row and Column directly, so those attached values
						// must be stored as int.
						objZone.LEDs.Add(new DeviceLED((int)objSingleLED.GetValue(LED.Row), (int)objSingleLED.GetValue(LED.Column), appliedEffect, Convert.ToBoolean(objSingleLED.GetValue(LED.IsSelectedProperty)), Convert.ToBoolean(objSingleLED.GetValue(LED.IsMapped))));
                        AddAdditionalLEDsForChromaConnectApp(objZone, objSingleLED);
                    }
                    else
					{
						var defLED = ProductChromaBroadCaster.Children.OfType<System.Windows.Shapes.Path>().FirstOrDefault(c => (c.GetValue(LED.TagNumber).Equals(objSingleLED.GetValue(LED.TagNumber)) && !Convert.ToBoolean(c.GetValue(LED.IsLEDProperty))));
                        if (defLED != null)
						{
							objZone.LEDs.Add(new DeviceLED((int)objSingleLED.GetValue(LED.Row), (int)objSingleLED.GetValue(LED.Column), objSingleLED.GetValue(LED.CurrentEffect), Convert.ToBoolean(objSingleLED.GetValue(LED.IsSelectedProperty)), Convert.ToBoolean(objSingleLED.GetValue(LED.IsMapped))));
                            AddAdditionalLEDsForChromaConnectApp(objZone, objSingleLED);
                        }
					}
				}
			}
			return objZone;
		}

        /// <summary>
        /// Appends cells (0,1), (0,2) and (0,3) with the source path's stored effect and flags. The
        /// caller's cell comes first, so each exported path produces four entries.
        /// </summary>
        private static void AddAdditionalLEDsForChromaConnectApp(DeviceInfo objDeviceInfo, System.Windows.Shapes.Path objSingleLED)
        {
            objDeviceInfo.LEDs.Add(new DeviceLED(0, 1, objSingleLED.GetValue(LED.CurrentEffect), Convert.ToBoolean(objSingleLED.GetValue(LED.IsSelectedProperty)), Convert.ToBoolean(objSingleLED.GetValue(LED.IsMapped))));
            objDeviceInfo.LEDs.Add(new DeviceLED(0, 2, objSingleLED.GetValue(LED.CurrentEffect), Convert.ToBoolean(objSingleLED.GetValue(LED.IsSelectedProperty)), Convert.ToBoolean(objSingleLED.GetValue(LED.IsMapped))));
            objDeviceInfo.LEDs.Add(new DeviceLED(0, 3, objSingleLED.GetValue(LED.CurrentEffect), Convert.ToBoolean(objSingleLED.GetValue(LED.IsSelectedProperty)), Convert.ToBoolean(objSingleLED.GetValue(LED.IsMapped))));
        }


		/// <summary>
		/// For tagged LED paths that hold an effect object: those equal to the clicked path's
		/// effect under Compare become selected with z-index 2, and mapped ones that differ go back
		/// to 1. Paths whose effect is a string drop to 0. Paths that do not match are not
		/// deselected here.
		/// </summary>
		public void HighlightSameEffectLED(System.Windows.Shapes.Path selectedLED)
		{
			var arrLEDs = UtilityFunctions.FindVisualChildren<System.Windows.Shapes.Path>(ProductChromaBroadCaster).Where(z => Convert.ToInt16(z.GetValue(LED.TagNumber)) != -1 && Convert.ToBoolean(z.GetValue(LED.IsLEDProperty)));
			arrLEDs.ToList().ForEach(c =>
			{
				// Effects stored as the empty string are of type string, so the type test sends
				// them to the z-index 0 branch. The second test only applies when the stored value
				// is not a string.
				if (c.GetValue(LED.CurrentEffect).GetType() != typeof(string) && c.GetValue(LED.CurrentEffect).ToString() != string.Empty)
				{
					if (((EffectPropertiesBase)c.GetValue(LED.CurrentEffect)).Compare(selectedLED.GetValue(LED.CurrentEffect), false))
					{
						c.SetValue(LED.IsSelectedProperty, true);
						Canvas.SetZIndex(c, 2);
					}
					else
					{
						if (Convert.ToBoolean(c.GetValue(LED.IsMapped)))
						{
							Canvas.SetZIndex(c, 1);
						}
					}
				}
				else
				{
					Canvas.SetZIndex(c, 0);
				}
			});
		}

		public void RemoveSelection()
		{
			var arrLEDs = UtilityFunctions.FindVisualChildren<System.Windows.Shapes.Path>(ProductChromaBroadCaster).Where(z => Convert.ToInt16(z.GetValue(LED.TagNumber)) != -1 && Convert.ToBoolean(z.GetValue(LED.IsLEDProperty)));
			// Ctrl is read once before the loop. While it is held nothing changes, so a Ctrl click
			// adds to the existing selection.
			bool CTRLDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
			arrLEDs.ToList().ForEach(c =>
			{
				if (!CTRLDown)
				{
					if (Convert.ToBoolean(c.GetValue(LED.IsSelectedProperty)))
					{
						c.SetValue(LED.IsSelectedProperty, false);
						// A deselected path returns to its resting layer: 1 if mapped, otherwise
						// 0.
						if (Convert.ToBoolean(c.GetValue(LED.IsMapped)))
						{
							Canvas.SetZIndex(c, 1);
						}
						else
						{
							Canvas.SetZIndex(c, 0);
						}
					}
				}
			});
		}

		public void ResetCanvas()
		{
			// The log line reads CurrentDevice.Name, so a current device must be set. Every tagged
			// path then loses its effect, selection and mapping, whether or not it was selected,
			// unlike ClearEffects.
			RzLogger.WriteLogs("Device Name: " + ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name + Environment.NewLine + "Operation: Resetting Chroma Studio Canvas"); var arrLEDs = UtilityFunctions.FindVisualChildren<System.Windows.Shapes.Path>(ProductChromaBroadCaster).Where(z => Convert.ToInt16(z.GetValue(LED.TagNumber)) != -1);
			arrLEDs.ToList().ForEach(c =>
			{
				if (Convert.ToBoolean(c.GetValue(LED.IsLEDProperty)))
				{
					Canvas.SetZIndex(c, 0);
				}
				c.SetValue(LED.CurrentEffect, string.Empty);
				c.SetValue(LED.IsSelectedProperty, false);
				c.SetValue(LED.IsMapped, false);
				if (Convert.ToBoolean(c.GetValue(LED.IsLEDProperty)))
				{
                    if (!ChromaSettings.IsPreviewEnabled)
                    {
                        // The repaint target is the first path in tree order with the same tag.
                        // The match uses the tag alone, so it can be the LED overlay itself or its
                        // display partner.
                        var defLED = UtilityFunctions.FindVisualChildren<System.Windows.Shapes.Path>(ProductChromaBroadCaster).Where(q => Convert.ToInt32(q.GetValue(LED.TagNumber)) == Convert.ToInt32(c.GetValue(LED.TagNumber))).FirstOrDefault();
                        defLED.Fill = new SolidColorBrush(UtilityFunctions.ConvertStringToColor("#474747"));
                    }
                }
			});
		}

		/// <summary>
		/// Only paths that already hold a non-empty effect get a copy of the new effect. The first
		/// path with the same tag gets objBrush unless preview is on. Paths without an effect stay
		/// untouched.
		/// </summary>
		public void ResetCnavasDevicesOnChangeEffect(object effectToBeApplied, SolidColorBrush objBrush)
		{
			// Paths with a null effect are left out here, so the ToString call below always has a
			// value.
			var arrLEDs = UtilityFunctions.FindVisualChildren<System.Windows.Shapes.Path>(ProductChromaBroadCaster).Where(z => Convert.ToInt16(z.GetValue(LED.TagNumber)) != -1 && z.GetValue(LED.CurrentEffect) != null);
			arrLEDs.ToList().ForEach(c =>
			{
				if (c.GetValue(LED.CurrentEffect).ToString() != string.Empty)
				{
					c.SetValue(LED.CurrentEffect, Ixtelin.Synapse3.ChromaStudio.ChromaUtilities.ChromaUtilities.getDeepCopyProperties(effectToBeApplied));
					if (Convert.ToBoolean(c.GetValue(LED.IsLEDProperty)))
					{
                        var defLED = UtilityFunctions.FindVisualChildren<System.Windows.Shapes.Path>(ProductChromaBroadCaster).Where(q => Convert.ToInt32(q.GetValue(LED.TagNumber)) == Convert.ToInt32(c.GetValue(LED.TagNumber))).FirstOrDefault();
                        if (defLED != null)
                        {
                            if (!ChromaSettings.IsPreviewEnabled)
                            {
                                defLED.Fill = objBrush;
                            }
                        }
					}
				}
			});
		}

		/// <summary>
		/// Exports the LED overlays flagged CTRl_Selected, with no RegionId and no extra cells, or
		/// returns null when none is flagged. It then clears IsPartofSelection on every tagged
		/// path, which ends the Ctrl drag bookkeeping used by SelectLED.
		/// </summary>
		public DeviceInfo ResetKeyboardControl()
		{
			DeviceInfo objZone = null;
			var arrLEDs = UtilityFunctions.FindVisualChildren<System.Windows.Shapes.Path>(ProductChromaBroadCaster).Where(z => Convert.ToInt16(z.GetValue(LED.TagNumber)) != -1);
			if (selectableLEDs.Where(p => Convert.ToBoolean(p.GetValue(LED.CTRl_Selected))).Count() > 0)
			{
				objZone = new DeviceInfo();
				objZone.Product_ID = (uint)Convert.ToUInt16(this.ProductChromaBroadCaster.GetValue(LED.ProductId));
				objZone.Handle = Convert.ToInt64(this.ProductChromaBroadCaster.GetValue(LED.ProductHandle));
				objZone.Edition_ID = (uint)Convert.ToUInt16(this.GetValue(LED.EditionID));
				objZone.Type = (uint)Convert.ToUInt16(this.ProductChromaBroadCaster.GetValue(LED.ProductType));
				objZone.Name = this.ProductChromaBroadCaster.GetValue(LED.ProductName).ToString();
				objZone.LEDs = new List<DeviceLED>();
				foreach (System.Windows.Shapes.Path objSingleLED in selectableLEDs.Where(c => Convert.ToBoolean(c.GetValue(LED.CTRl_Selected))))
				{
					objZone.LEDs.Add(new DeviceLED((int)objSingleLED.GetValue(LED.Row), (int)objSingleLED.GetValue(LED.Column), objSingleLED.GetValue(LED.CurrentEffect)));
				}
			}
			arrLEDs.ToList().ForEach(c =>
			{
				c.SetValue(LED.IsPartofSelection, false);
			});
			return objZone;
		}

		/// <summary>
		/// Rubber-band selection over selectableLEDs using the same rectangle calculation as
		/// CheckClickedLED. Without Ctrl, the area is the selection: paths inside become selected
		/// and paths outside become unselected. With Ctrl, each path inside is toggled once per
		/// drag, and IsPartofSelection remembers that it was toggled.
		/// </summary>
		public void SelectLED(double left, double top, Rect selectedArea)
		{
			foreach (System.Windows.Shapes.Path childPath in selectableLEDs)
			{
				double calculatedTop = 0;
				double calculatedLeft = 0;

				calculatedTop = top + Canvas.GetTop(childPath);
				calculatedLeft = left + Canvas.GetLeft(childPath);

				if (!Convert.ToBoolean((childPath.Parent as Canvas).GetValue(LED.IsParentCanvas)))
				{
					var relativePoint = (childPath.Parent as Canvas).TransformToAncestor((childPath.Parent as Canvas).Parent as WrapPanel)
										  .Transform(new Point(0, 0));
					if (((childPath.Parent as Canvas).Parent as WrapPanel).FlowDirection == FlowDirection.RightToLeft)
					{
						calculatedLeft += Canvas.GetLeft(((childPath.Parent as Canvas).Parent as WrapPanel).Parent as Canvas) + ((childPath.Parent as Canvas).Parent as WrapPanel).ActualWidth - relativePoint.X - childPath.Width;
					}
					else
					{
						calculatedLeft += relativePoint.X;
					}
				}

				var rect = new Rect(calculatedLeft, calculatedTop, childPath.Width, childPath.Height);
				if (selectedArea.IntersectsWith(rect) || rect.Contains(selectedArea))
				{

					// Example: Ctrl-dragging over an already selected path deselects it on the
					// first call and sets its flag. Later calls during the same drag skip it, so
					// it does not flicker back and forth.
					if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
					{
						if (!Convert.ToBoolean(childPath.GetValue(LED.IsPartofSelection)))
						{
							if (Convert.ToBoolean(childPath.GetValue(LED.IsSelectedProperty)))
							{
								childPath.SetValue(LED.IsSelectedProperty, false);
								if (Convert.ToBoolean(childPath.GetValue(LED.IsMapped)))
								{
									Canvas.SetZIndex(childPath, 1);
								}
								else
								{
									Canvas.SetZIndex(childPath, 0);
								}
							}
							else
							{
								childPath.SetValue(LED.IsSelectedProperty, true);
								Canvas.SetZIndex(childPath, 2);
							}
							childPath.SetValue(LED.IsPartofSelection, true);
						}
					}
					else
					{
						childPath.SetValue(LED.IsSelectedProperty, true);
						Canvas.SetZIndex(childPath, 2);
					}
				}
				else
				{
					// Keyboard state is read again for every path, so pressing or releasing Ctrl
					// during a drag changes the behaviour partway through the loop.
					if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
					{
						childPath.SetValue(LED.IsSelectedProperty, false);
						if (Convert.ToBoolean(childPath.GetValue(LED.IsMapped)))
						{
							Canvas.SetZIndex(childPath, 1);
						}
						else
						{
							Canvas.SetZIndex(childPath, 0);
						}
					}
					else
					{
						// Under Ctrl, a path that leaves the area after being toggled in this drag
						// is set unselected and its flag is cleared, so it can be toggled again if
						// the area grows back over it.
						if (Convert.ToBoolean(childPath.GetValue(LED.IsPartofSelection)))
						{
							childPath.SetValue(LED.IsSelectedProperty, false);
							if (Convert.ToBoolean(childPath.GetValue(LED.IsMapped)))
							{
								Canvas.SetZIndex(childPath, 1);
							}
							else
							{
								Canvas.SetZIndex(childPath, 0);
							}
							childPath.SetValue(LED.IsPartofSelection, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Targets only tagged LED overlays that are selected or mapped, and sets the
		/// DefaultLEDMask flag on them to match the background style.
		/// </summary>
		public void toggleHoverStyle(bool addStyle)
		{
            var selectedLEDs = UtilityFunctions.FindVisualChildren<System.Windows.Shapes.Path>(ProductChromaBroadCaster).Where(z => Convert.ToInt16(z.GetValue(LED.TagNumber)) != -1 && Convert.ToBoolean(z.GetValue(LED.IsLEDProperty)) && (Convert.ToBoolean(z.GetValue(LED.IsSelectedProperty)) || Convert.ToBoolean(z.GetValue(LED.IsMapped))));
            if (addStyle == true)
            {
                // FindResource throws when the key is missing. The null check only covers a
                // resource that is not a Style.
                Style s = this.FindResource("RectangleMosuseOver") as Style;
                if (s != null)
                {
                    backgroundPath.Style = s;
                }
                selectedLEDs.ToList().ForEach(c =>
                {
                    c.SetValue(LED.DefaultLEDMask, true);
                });
            }
            else
            {
                backgroundPath.Style = null;
                selectedLEDs.ToList().ForEach(c =>
                {
                    c.SetValue(LED.DefaultLEDMask, false);
                });
            }
        }

		/// <summary>
		/// Only selected LED overlays with a non-LED partner of the same tag are updated. The
		/// partner gets the fill unless preview is on, and the overlay becomes mapped, gets a copy
		/// of the effect and is raised to z-index 2. Overlays with no partner are skipped
		/// completely.
		/// </summary>
		public void UpdateEffectOnLightZone(SolidColorBrush effectColor, object appliedEffect)
		{
			foreach (System.Windows.Shapes.Path objSingleLED in selectableLEDs)
			{
				var defLED = UtilityFunctions.FindVisualChildren<System.Windows.Shapes.Path>(ProductChromaBroadCaster).FirstOrDefault(c => (c.GetValue(LED.TagNumber).Equals(objSingleLED.GetValue(LED.TagNumber)) && !Convert.ToBoolean(c.GetValue(LED.IsLEDProperty))));
                if (defLED == null) { continue; }

                if (Convert.ToBoolean(objSingleLED.GetValue(LED.IsSelectedProperty)))
				{
                    if (!ChromaSettings.IsPreviewEnabled)
                    {
                        defLED.Fill = effectColor;
                    }
                    objSingleLED.SetValue(LED.IsMapped, true);
					objSingleLED.SetValue(LED.CurrentEffect, Ixtelin.Synapse3.ChromaStudio.ChromaUtilities.ChromaUtilities.getDeepCopyProperties(appliedEffect));
					Canvas.SetZIndex(objSingleLED, 2);
				}
			}
		}

        #region Effects operations (copy/paste)

        /// <summary>
        /// Returns null for other products. Otherwise it builds a preset group for this region
        /// named from the English or the other dictionary, depending on the culture. First throws
        /// if the module key is missing. Type 7 is the value GetDeviceControl treats as
        /// region-keyed.
        /// </summary>
        public PresetGroup getQuickSelection(DeviceInfo objDeviceInfo, List<int> ConnectedStrips)
        {
            if (objDeviceInfo.Product_ID != ChromaBroadcasterProductId)
            {
                return null;
            }
            DeviceInfo objDevice = new DeviceInfo();
            objDevice.Product_ID = ChromaBroadcasterProductId;
            objDevice.Type = 7u;
            objDevice.RegionId = this.regionId;
            if (ApplicationSetting.GetApplicationSettingInstance().CurrentCulture == "en-US")
            {
                objDevice.Name = ApplicationSetting.GetApplicationSettingInstance().EnglishDictionary.Where(x => x.Key == Constants.IXTELIN_CHROMABROADCASTER_MODULE).First().Value;
            }
            else
            {
                objDevice.Name = ApplicationSetting.GetApplicationSettingInstance().OthersDictionary.Where(x => x.Key == Constants.IXTELIN_CHROMABROADCASTER_MODULE).First().Value;
            }
            PresetGroup objPresetGroup = new PresetGroup();
            objPresetGroup.PresetDevice = objDevice;
            // With at least one connected strip, the group gets a single preset named with the
            // upper-cased localized GESTURE_LEFT value and covering cell (0,0). With none, the
            // same group is returned with no presets.
            if (ConnectedStrips.Count > 0)
            {
                Presets objPreset = new Presets();
                objPreset.Name = UtilityFunctions.GetLocalizedValue(MouseRegionsTypes.GESTURE_LEFT).ToUpper();
                objPreset.IsSelected = false;
                objPreset.LEDs = new List<DeviceLED>();
                objPreset.LEDs.Add(new DeviceLED(0, 0, Colors.Transparent));
                objPresetGroup.PresetsList.Add(objPreset);
                return objPresetGroup;
            }
            return objPresetGroup;
        }

        /// <summary>
        /// Searches the UserControls on the first child canvas of the main window's mainGridLS
        /// grid. Returns null when the grid, the canvas or a match is missing.
        /// </summary>
        private UserControl GetDeviceControl(Contract.Common.Device device)
        {
            var mainWindowObject = UtilityFunctions.FindElementByName<Grid>(Application.Current.MainWindow, "mainGridLS");
            if (mainWindowObject == null)
            {
                return null;
            }
            Canvas canvas = mainWindowObject.Children[0] as Canvas;

            if (canvas == null)
            {
                return null;
            }
            foreach (UserControl control in canvas.Children.OfType<UserControl>())
            {
                var productId = Convert.ToUInt32(control.GetValue(LED.ProductId));
                var editionID = Convert.ToUInt32(control.GetValue(LED.EditionID));
                var productType = Convert.ToUInt32(control.GetValue(LED.ProductType));
                var strip_Num = Convert.ToUInt32(control.GetValue(LED.StripNumber));
                // Controls whose ProductType is not 7 match on product ID alone. Type 7 controls
                // also have to match the region ID.
                if (productType != 7 && (productId == device.Product_ID))
                {
                    return control;
                }
                else
                {
                    // Any control that fails the first test reaches this line, so every
                    // UserControl on that canvas must implement ControlInterface and return at
                    // least one property, with the region ID first.
                    List<object> regionProperties = (control as ControlInterface).GetProperties();
                    if (productId == device.Product_ID && Convert.ToUInt32(regionProperties[0]) == device.RegionId)
                    {
                        return control;
                    }

                }             
            }
            return null;
        }

        #region Hue Methods

        public void Rotate()
        {
        }

        #endregion

        /// <summary>
        /// Canvas pixels are turned into grid units of 40 using integer division. Example: Left 130
        /// and Top 80 give X 3 and Y 2. An unset Left is NaN, which Convert.ToInt16 rejects with an
        /// OverflowException.
        /// </summary>
        public DevPos GetPositioning()
        {
            return new DevPos()
            {
                X = Convert.ToInt16(Canvas.GetLeft(this)) / 40,
                Y = Convert.ToInt16(Canvas.GetTop(this)) / 40,
                Z = 0,
                Angle = 0
            };
        }

        /// <summary>
        /// Inverse of GetPositioning: X 3 gives Left 120. A round trip therefore snaps the control
        /// to the 40-pixel grid.
        /// </summary>
        public void SetPositioning(DevPos objPosition)
        {
            this.SetValue(Canvas.LeftProperty, ((double)objPosition.X * 40));
            this.SetValue(Canvas.TopProperty, ((double)objPosition.Y * 40));
        }


        /// <summary>
        /// A single uint, the region ID. GetDeviceControl reads it as element 0.
        /// </summary>
        public List<object> GetProperties()
        {
            return new List<object>() { this.regionId };
        }

        /// <summary>
        /// Point hit test over selectableLEDs. Every LED whose rectangle contains the point becomes
        /// selected at z-index 2 with IsControlPressed cleared. Every other LED is deselected and
        /// returns to z-index 1 if mapped or 0 if not.
        /// </summary>
        public void SelectLEDForPenTool(double left, double top, Point selectedPoint)
        {

            foreach (System.Windows.Shapes.Path childPath in selectableLEDs)
            {
                double calculatedTop = 0;
                double calculatedLeft = 0;

                calculatedTop = top + Canvas.GetTop(childPath);
                calculatedLeft = left + Canvas.GetLeft(childPath);

                if (!Convert.ToBoolean((childPath.Parent as Canvas).GetValue(LED.IsParentCanvas)))
                {
                    var relativePoint = (childPath.Parent as Canvas).TransformToAncestor((childPath.Parent as Canvas).Parent as WrapPanel)
                                          .Transform(new Point(0, 0));
                    if (((childPath.Parent as Canvas).Parent as WrapPanel).FlowDirection == FlowDirection.RightToLeft)
                    {
                        calculatedLeft += Canvas.GetLeft(((childPath.Parent as Canvas).Parent as WrapPanel).Parent as Canvas) + ((childPath.Parent as Canvas).Parent as WrapPanel).ActualWidth - relativePoint.X - childPath.Width;
                    }
                    else
                    {
                        calculatedLeft += relativePoint.X;
                    }
                }

                var rect = new Rect(calculatedLeft, calculatedTop, childPath.Width, childPath.Height);
                if (rect.Contains(selectedPoint))
                {
                    childPath.SetValue(LED.IsControlPressed, false);
                    childPath.SetValue(LED.IsSelectedProperty, true);
                    Canvas.SetZIndex(childPath, 2);
                }
                else
                {
                    childPath.SetValue(LED.IsSelectedProperty, false);
                    if (Convert.ToBoolean(childPath.GetValue(LED.IsMapped)))
                    {
                        Canvas.SetZIndex(childPath, 1);
                    }
                    else
                    {
                        Canvas.SetZIndex(childPath, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Uses horizontal offsets like the other hit tests at 0 or 180 degrees. At other angles it
        /// offsets vertically, using the panel's ActualHeight and the relative Y. A hit clears the
        /// selection and then selects the LEDs whose effect matches the clicked one. A miss selects
        /// every LED.
        /// </summary>
        public void SelectLEDForPaintTool(double left, double top, Point selectedPoint)
        {
            var isCursorInsideSelectedLED = false;
            foreach (System.Windows.Shapes.Path childPath in selectableLEDs)
            {
                double calculatedTop = 0;
                double calculatedLeft = 0;

                calculatedTop = top + Canvas.GetTop(childPath);
                calculatedLeft = left + Canvas.GetLeft(childPath);


                if (rotatedAngle == 0 || rotatedAngle == 180)
                {
                    if (!Convert.ToBoolean((childPath.Parent as Canvas).GetValue(LED.IsParentCanvas)))
                    {
                        var relativePoint = (childPath.Parent as Canvas).TransformToAncestor((childPath.Parent as Canvas).Parent as WrapPanel)
                                              .Transform(new Point(0, 0));
                        if (((childPath.Parent as Canvas).Parent as WrapPanel).FlowDirection == FlowDirection.RightToLeft)
                        {
                            calculatedLeft += Canvas.GetLeft(((childPath.Parent as Canvas).Parent as WrapPanel).Parent as Canvas) + ((childPath.Parent as Canvas).Parent as WrapPanel).ActualWidth - relativePoint.X - childPath.Width;
                        }
                        else
                        {
                            calculatedLeft += relativePoint.X;
                        }
                    }
                }
                else
                {
                    if (!Convert.ToBoolean((childPath.Parent as Canvas).GetValue(LED.IsParentCanvas)))
                    {
                        var relativePoint = (childPath.Parent as Canvas).TransformToAncestor((childPath.Parent as Canvas).Parent as WrapPanel)
                                              .Transform(new Point(0, 0));
                        if (((childPath.Parent as Canvas).Parent as WrapPanel).FlowDirection == FlowDirection.RightToLeft)
                        {
                            calculatedTop += Canvas.GetTop(((childPath.Parent as Canvas).Parent as WrapPanel).Parent as Canvas) + ((childPath.Parent as Canvas).Parent as WrapPanel).ActualHeight - relativePoint.Y - childPath.Height;
                        }
                        else
                        {
                            calculatedTop += relativePoint.Y;
                        }
                    }
                }

                var rect = new Rect(calculatedLeft, calculatedTop, childPath.Width, childPath.Height);
                
                if (rect.Contains(selectedPoint))
                {
                    // RemoveSelection does nothing while Ctrl is held, so a Ctrl paint click adds
                    // the matches to the current selection.
                    RemoveSelection();
                    HighlightSameEffectLEDForPaintTool(childPath);
                    isCursorInsideSelectedLED = true;
                }
            }

            if (!isCursorInsideSelectedLED)
            {
                SelectAllLEDs();
            }
        }

        /// <summary>
        /// Selects and raises every selectable LED without changing its mapped flag or effect.
        /// </summary>
        private void SelectAllLEDs()
        {
            foreach (System.Windows.Shapes.Path childPath in selectableLEDs)
            {
                childPath.SetValue(LED.IsSelectedProperty, true);
                Canvas.SetZIndex(childPath, 2);
            }
        }

        /// <summary>
        /// If the clicked LED holds an effect, every LED whose effect Compare-matches it becomes
        /// selected, and mapped ones that differ drop to z-index 1. If the clicked LED holds the
        /// empty-string marker, every LED that also has no effect is selected. Unmapped paths that
        /// do not match keep their z-index.
        /// </summary>
        public void HighlightSameEffectLEDForPaintTool(System.Windows.Shapes.Path selectedLED)
        {
            selectableLEDs.ToList().ForEach(c =>
            {

                if (selectedLED.GetValue(LED.CurrentEffect).GetType() != typeof(string) && selectedLED.GetValue(LED.CurrentEffect).ToString() != string.Empty)
                {
                    if (c.GetValue(LED.CurrentEffect).GetType() != typeof(string) && c.GetValue(LED.CurrentEffect).ToString() != string.Empty)
                    {
                        if (((EffectPropertiesBase)c.GetValue(LED.CurrentEffect)).Compare(selectedLED.GetValue(LED.CurrentEffect), false))
                        {
                            c.SetValue(LED.IsSelectedProperty, true);
                            Canvas.SetZIndex(c, 2);
                        }
                        else
                        {
                            if (Convert.ToBoolean(c.GetValue(LED.IsMapped)))
                            {
                                Canvas.SetZIndex(c, 1);
                            }
                        }
                    }
                }
                else
                {
                    if (c.GetValue(LED.CurrentEffect).GetType() == typeof(string) && c.GetValue(LED.CurrentEffect).ToString() == string.Empty)
                    {
                        c.SetValue(LED.IsSelectedProperty, true);
                        Canvas.SetZIndex(c, 2);
                    }
                    else
                    {
                        if (Convert.ToBoolean(c.GetValue(LED.IsMapped)))
                        {
                            Canvas.SetZIndex(c, 1);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Flips each listed LED's selection instead of setting it, so applying the same record
        /// twice restores the earlier state. Cells with no LED are skipped, and applySelection
        /// false changes nothing.
        /// </summary>
        public void UndoRedoSelection(DeviceInfo objDevice, bool applySelection)
        {
            if (applySelection)
            {
                foreach (DeviceLED objLED in objDevice.LEDs)
                {
                    var selectedLED = selectableLEDs.Where(p => Convert.ToInt16(p.GetValue(LED.Row)) == objLED.Row && Convert.ToInt16(p.GetValue(LED.Column)) == objLED.Column).FirstOrDefault();
                    if (selectedLED != null)
                    {
                        selectedLED.SetValue(LED.IsSelectedProperty, !Convert.ToBoolean(selectedLED.GetValue(LED.IsSelectedProperty)));
                    }
                }
            }
        }

        /// <summary>
        /// Exports the selected LED overlays with their stored effects, or returns null when none
        /// is selected. Unlike getSelectedLightZones, it adds no RegionId and no extra cells.
        /// </summary>
        public DeviceInfo GetSelectedLEDs()
        {
            DeviceInfo objDeviceInfo = null;

            if (selectableLEDs.Where(c => Convert.ToBoolean(c.GetValue(LED.IsSelectedProperty))).Count() > 0)
            {
                objDeviceInfo = new DeviceInfo();

                objDeviceInfo.Product_ID = (uint)(Convert.ToUInt16(this.ProductChromaBroadCaster.GetValue(LED.ProductId)));
                objDeviceInfo.Edition_ID = (uint)Convert.ToUInt16(this.GetValue(LED.EditionID));
                objDeviceInfo.Handle = Convert.ToInt64(this.ProductChromaBroadCaster.GetValue(LED.ProductHandle));
                objDeviceInfo.Type = (uint)Convert.ToUInt16(this.ProductChromaBroadCaster.GetValue(LED.ProductType));
                objDeviceInfo.Name = this.ProductChromaBroadCaster.GetValue(LED.ProductName).ToString();
                objDeviceInfo.LEDs = new List<DeviceLED>();
                foreach (System.Windows.Shapes.Path objSingleLED in selectableLEDs.Where(c => Convert.ToBoolean(c.GetValue(LED.IsSelectedProperty))))
                {
                    objDeviceInfo.LEDs.Add(new DeviceLED((int)objSingleLED.GetValue(LED.Row), (int)objSingleLED.GetValue(LED.Column), objSingleLED.GetValue(LED.CurrentEffect)));
                }
            }
            return objDeviceInfo;
        }

        /// <summary>
        /// Replays an effect on the cells in the record rather than on the current selection. Each
        /// cell with an LED and a non-LED partner of the same tag gets the fill unless preview is
        /// on, and is then selected, mapped, given a copy of the effect and raised.
        /// </summary>
        public void UpdateEffectOnLightZone_UndoRedo(DeviceInfo objDevice, SolidColorBrush effectColor, object appliedEffect)
        {
            foreach (DeviceLED objLED in objDevice.LEDs)
            {
                var objPath = selectableLEDs.Where(p => Convert.ToInt16(p.GetValue(LED.Row)) == objLED.Row && Convert.ToInt16(p.GetValue(LED.Column)) == objLED.Column).FirstOrDefault();
                if (objPath != null)
                {
                    // Looks only in the direct Children of the product canvas, like
                    // AssignEffectToLED.
                    var defLED = ProductChromaBroadCaster.Children.OfType<System.Windows.Shapes.Path>().Where(c => c.GetValue(LED.TagNumber).Equals(objPath.GetValue(LED.TagNumber)) && !Convert.ToBoolean(c.GetValue(LED.IsLEDProperty))).FirstOrDefault();
                    if (defLED != null)
                    {
                        if (!ChromaSettings.IsPreviewEnabled)
                        {
                            defLED.Fill = effectColor;
                        }
                        objPath.SetValue(LED.IsSelectedProperty, true);
                        objPath.SetValue(LED.IsMapped, true);
                        objPath.SetValue(LED.CurrentEffect, Ixtelin.Synapse3.ChromaStudio.ChromaUtilities.ChromaUtilities.getDeepCopyProperties(appliedEffect));
                        Canvas.SetZIndex(objPath, 2);
                    }
                }
            }
        }

        /// <summary>
        /// Restores only the mapped and selected flags from the record. Fills, stored effects and
        /// z-order stay as they are.
        /// </summary>
        public void updateStateOfLEDs_UndoRedo(DeviceInfo objDevice)
        {
            foreach (DeviceLED objLED in objDevice.LEDs)
            {
                var objPath = selectableLEDs.Where(p => Convert.ToInt16(p.GetValue(LED.Row)) == objLED.Row && Convert.ToInt16(p.GetValue(LED.Column)) == objLED.Column).FirstOrDefault();
                if (objPath != null)
                {
                    objPath.SetValue(LED.IsMapped, objLED.IsMapped);
                    objPath.SetValue(LED.IsSelectedProperty, objLED.IsSelected);
                }
            }
        }

        /// <summary>
        /// Sends a test effect only when an app is bound, its ID equals regionId and it reported
        /// broadcasting. The device comes from the first plugged device with this product ID, its
        /// serial is cleared, and the region is taken from the app ID.
        /// </summary>
        public void Test(uint regionId)
        {
            if (chromaBroadcastApp == null || Convert.ToUInt32(chromaBroadcastApp.ID) != regionId || !this.chromaBroadcastApp.IsBroadcasting)
            {
                RzLogger.WriteLine("TestEffect: Selected App is null");
                return;
            }

            var device = ApplicationSetting._instance.PlugedDevices.FirstOrDefault(x => x.Product_ID == ChromaBroadcasterProductId);

            var effect = new Contract.TestEffectLib.TestEffect();
            effect.Device = device.ConvertDevice();
            effect.Device.Serial_Number = string.Empty;
            effect.RegionId = Convert.ToUInt32(this.chromaBroadcastApp.ID);

            LightingEffectsClient lightingClient = new LightingEffectsClient();
            lightingClient.TestEffect(effect);
        }

        #endregion Effects operations (copy/paste)
    }
}
