// Stand-in for the host UI's static helpers: settings folder, visual-tree search, localisation, navigation history, settings save.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Newtonsoft.Json;

namespace Ixtelin.Synapse3.Common
{
    public static class UtilityFunctions
    {
        /// <summary>
        /// Menu names of the host's plug-ins, keyed by name, valued by plug-in number.
        /// </summary>
        public static Dictionary<string, int> pluginListDictionary = new Dictionary<string, int>();

        public static event Action LanguageChange;

        /// <summary>
        /// Host side: switches the UI to another language with its strings, then raises LanguageChange.
        /// </summary>
        public static void ChangeLanguage(string culture, Dictionary<string, string> strings)
        {
            ApplicationSetting setting = ApplicationSetting.GetApplicationSettingInstance();
            setting.CurrentCulture = culture;
            setting.OthersDictionary = strings;
            LanguageChange?.Invoke();
        }

        /// <summary>
        /// The file that UpdateSetting writes and ApplicationSetting reads back.
        /// </summary>
        internal static string SettingsFile => Path.Combine(GetUISettingsPath(), "ApplicationSetting.json");

        /// <summary>
        /// The host UI's settings folder, created when missing.
        /// </summary>
        public static string GetUISettingsPath()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Ixtelin", "Synapse3", "UISettings");
            Directory.CreateDirectory(path);
            return path;
        }

        public static T FindElementByName<T>(DependencyObject root, string name) where T : FrameworkElement
        {
            foreach (T element in FindVisualChildren<T>(root))
            {
                if (element.Name == name)
                    return element;
            }
            return null;
        }

        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject root) where T : DependencyObject
        {
            if (root == null)
                yield break;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(root, i);
                if (child is T match)
                    yield return match;
                foreach (T descendant in FindVisualChildren<T>(child))
                    yield return descendant;
            }
        }

        public static Color ConvertStringToColor(string color)
        {
            return (Color)ColorConverter.ConvertFromString(color);
        }

        /// <summary>
        /// The text of the key in the current culture's dictionary, or the key itself when missing.
        /// </summary>
        public static string GetLocalizedValue(object key)
        {
            ApplicationSetting setting = ApplicationSetting.GetApplicationSettingInstance();
            Dictionary<string, string> dictionary = setting.CurrentCulture == "en-US" ? setting.EnglishDictionary : setting.OthersDictionary;
            string value;
            return dictionary.TryGetValue(key.ToString(), out value) ? value : key.ToString();
        }

        /// <summary>
        /// Records a visit: a plain change (-1) becomes the current entry; a back or forward step
        /// only moves the current mark to the entry at that index.
        /// </summary>
        public static void TraceAndUpdateUserNavigationHistory(UserNavigationModel visit, int isBackForward)
        {
            List<UserNavigationModel> history = UserNavigationHistory.GetInstance().History;
            history.ForEach(h => h.IsCurrent = false);
            if (isBackForward == -1)
            {
                history.Add(visit);
            }
            else if (isBackForward >= 0 && isBackForward < history.Count)
            {
                history[isBackForward].IsCurrent = true;
            }
        }

        /// <summary>
        /// Saves the apps filter settings to the settings folder.
        /// </summary>
        public static void UpdateSetting()
        {
            ApplicationSetting setting = ApplicationSetting.GetApplicationSettingInstance();
            File.WriteAllText(SettingsFile, JsonConvert.SerializeObject(new
            {
                setting.ChromaAppsFilterValue,
                setting.ShowDisabledApps,
                setting.ShowCompatibleApps
            }));
        }
    }
}
