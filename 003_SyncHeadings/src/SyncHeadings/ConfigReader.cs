using System;
using System.Configuration;
using System.Globalization;
using System.Reflection;

namespace SyncHeadings
{
    /// <summary>
    /// Reads the plug-in's application settings from its own configuration file
    /// (SyncHeadings.dll.config), not the host program's.
    /// </summary>
    internal static class ConfigReader
    {
        private const string SectionName = "applicationSettings/SyncHeadings.Properties.Settings";

        /// <summary>
        /// The setting's value; null when the file does not have it.
        /// </summary>
        public static string GetSetting(string key)
        {
            System.Configuration.Configuration configuration = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location);
            var section = (ClientSettingsSection)configuration.GetSection(SectionName);
            SettingElement setting = section == null ? null : section.Settings.Get(key);
            return setting == null ? null : setting.Value.ValueXml.InnerText;
        }

        public static bool GetSettingAsBoolean(string key)
        {
            return bool.Parse(GetSetting(key));
        }

        public static int GetSettingAsInt32(string key)
        {
            return int.Parse(GetSetting(key), CultureInfo.InvariantCulture);
        }
    }
}
