using Belbedor.API.Configuration;

using SyncHeadings.Properties;

namespace SyncHeadings {
    /// <summary>
    /// Represents the current configuration options.
    /// </summary>
    public class Config {
        /// <summary>
        /// Instantiates a new Config object populated
        /// with values from the plugin's configuration file.
        /// </summary>
        public Config() {
            // The values are read once, when the object is built; call ReadConfiguration again to
            // pick up later edits to the configuration file.
            ReadConfiguration();
        }

        /// <summary>
        /// Determine whether the icon on the document window should be shown.
        /// </summary>
        public bool FormShowIcon { get; set; }
        /// <summary>
        /// Determine whether the version on the document window should be shown.
        /// </summary>
        public bool FormShowVersion { get; set; }
        /// <summary>
        /// Get or set the message log file name with optional path to the log directory.
        /// </summary>
        public string LogFileName { get; set; }
        /// <summary>
        /// Gets or sets the minimum number of selected objects before the form actually activates.
        /// </summary>
        public int MinimumSelectedObjects { get; set; }
        /// <summary>
        /// Gets or sets the NLog config file.
        /// </summary>
        public string NLogConfigFileName { get; set; }
        /// <summary>
        /// Gets or sets the name of the toolbar plugin for searching.
        /// </summary>
        public string ToolbarPluginName { get; set; }
        /// <summary>
        /// Gets or sets the toolbar target group name for searching.
        /// </summary>
        public string ToolbarTargetGroup { get; set; }
        /// <summary>
        /// Populates the <see cref="Config"/> object with the current
        /// configuration information stored in the plugin's configuration file.
        /// </summary>
        public void ReadConfiguration() {
            // Each key name comes from the Settings property via a lambda rather than a string
            // literal, so renaming a setting in Settings.settings renames the key read here too,
            // and a missing property fails at compile time.
            FormShowIcon = ConfigReader.GetSettingAsBoolean(
                ReflectionUtility.GetPropertyName(() => Settings.Default.FormShowIcon));
            FormShowVersion = ConfigReader.GetSettingAsBoolean(
                ReflectionUtility.GetPropertyName(() => Settings.Default.FormShowVersion));
            LogFileName = ConfigReader.GetSetting(
                ReflectionUtility.GetPropertyName(() => Settings.Default.LogFileName));
            // GetSettingAsInt32 supplies the threshold, so a configured value of 0 or 1 activates
            // the form for any selection, and 3 needs at least three selected objects.
            MinimumSelectedObjects = ConfigReader.GetSettingAsInt32(
                ReflectionUtility.GetPropertyName(() => Settings.Default.MinimumSelectedObjects));
            // The NLog file name is read alongside LogFileName; logging set up from it has to wait
            // until this method has run.
            NLogConfigFileName = ConfigReader.GetSetting(
                ReflectionUtility.GetPropertyName(() => Settings.Default.NLogConfigFileName));
            ToolbarPluginName = ConfigReader.GetSetting(
                ReflectionUtility.GetPropertyName(() => Settings.Default.ToolbarPluginName));
            ToolbarTargetGroup = ConfigReader.GetSetting(
                ReflectionUtility.GetPropertyName(() => Settings.Default.ToolbarTargetGroup));
        }
    }
}
