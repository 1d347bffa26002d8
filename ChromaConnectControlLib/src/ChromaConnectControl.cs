/*
 * Shows a user control with a bindable on/off flag and a help tooltip placed beside its help
 * button. Mouse enter, mouse release and click on the button all open the tooltip through one
 * shared method, and mouse leave closes it. The tooltip's IsOpen flag is the only state these
 * handlers share.
 */
namespace ChromaConnectControlLib
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for ChromaConnectControl.xaml
    /// </summary>
    public partial class ChromaConnectControl : UserControl
    {
        /// <summary>
        /// Registered without metadata, so the value defaults to false and no change callback runs.
        /// </summary>
        public static readonly DependencyProperty IsChromaConnectEnabledProperty = 
            DependencyProperty.Register("IsChromaConnectEnabled", typeof(bool), typeof(ChromaConnectControl));

        public ChromaConnectControl()
        {
            this.InitializeComponent();
        }

        public bool IsChromaConnectEnabled
        {
            get { return (bool)GetValue(IsChromaConnectEnabledProperty); }
            set { SetValue(IsChromaConnectEnabledProperty, value); }
        }

        private void HelpBtnMouseEnter(object sender, MouseEventArgs e)
        {
            OpenHelpTooltip();
        }

        private void OpenHelpTooltip()
        {
            this.HelpBtnTooltip.IsOpen = true;
            this.HelpBtnTooltip.PlacementTarget = this.HelpBtn;
            // Right puts the tooltip beside the help button instead of under the mouse pointer.
            this.HelpBtnTooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
        }

        private void HelpBtnMouseLeave(object sender, MouseEventArgs e)
        {
            // This is the only handler here that sets IsOpen back to false.
            this.HelpBtnTooltip.IsOpen = false;
        }

        private void HelpBtnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            OpenHelpTooltip();
        }

        private void HelpBtnClick(object sender, RoutedEventArgs e)
        {
            OpenHelpTooltip();
        }
    }
}
