/*
 * Sends log calls and the UI settings path lookup on to static helpers in the Synapse3 libraries,
 * through the ILogger and IUtilityFunction interfaces, so callers depend only on those interfaces.
 * Urls is a plain holder for URL strings.
 */
using System;
using Ixtelin.Synapse3.Logging;
using Ixtelin.Synapse3.Common;

namespace ChromaConnect.Common
{
    public class Logger : ILogger
    {
        public void Error(string str, Exception e)
        {
            RzLogger.Error(str, e);
        }

        public void Error(string str)
        {
            RzLogger.Error(str);
        }

        /// <summary>
        /// Has no level of its own: it writes at Info, the same as Info below.
        /// </summary>
        public void WriteLogs(string str)
        {
            RzLogger.Info(str);
        }

        public void Info(string str)
        {
            RzLogger.Info(str);
        }

        public void WriteLine(string str)
        {
            RzLogger.WriteLine(str);
        }
    }

    public class UtilityFunction : IUtilityFunction
    {
        public string GetUISettingsPath()
        {
            return UtilityFunctions.GetUISettingsPath();
        }
    }

    public class Urls
    {
        public Urls()
        {
            // The chained assignment sets all five properties to empty, so none is null until a
            // caller sets it.
            GamesUrl = WorkShopUrl = WorkShopAppsUrl = WorkShopProfilesUrl = ChromaConnectUrl = string.Empty;
        }

        public string WorkShopUrl { get; set; }
        public string GamesUrl { get; set; }
        public string WorkShopAppsUrl { get; set; }
        public string WorkShopProfilesUrl { get; set; }

        public string ChromaConnectUrl { get; set; }
    }

    public interface ILogger
    {
        void WriteLine(string str);
        void Info(string str);
        void Error(string str, Exception e);
        void Error(string str);
        void WriteLogs(string str);
    }

    public interface IUtilityFunction
    {
        string GetUISettingsPath();
    }
}
