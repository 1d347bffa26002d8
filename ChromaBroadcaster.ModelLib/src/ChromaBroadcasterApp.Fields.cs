/*
 * Declares the private state of one broadcaster app in this part of a partial class.
 */
namespace ChromaBroadcaster.ModelLib
{
    public partial class ChromaBroadcasterApp
    {
        private uint id;
        private bool isEnabled;
        private string appName;
        private string appPath;
        private System.Drawing.Icon appIcon;
        private bool isAppBroadcasting;
    }
}
