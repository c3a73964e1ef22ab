using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using System;
using System.IO;
using System.Reflection;

namespace PluginLogger
{
    public class LoggerWrapper
    {
        private NLog.Logger logger;

        /// <summary>
        /// Null or empty file names fall back to defaults. The config file is resolved from the
        /// folder of this assembly, not the working directory. Replacing LogManager.Configuration
        /// is global, so the last wrapper built sets the log file for every logger.
        /// </summary>
        public LoggerWrapper(string name, string nlogConfigFileName, string logFileName)
        {
            if (string.IsNullOrEmpty(nlogConfigFileName))// set to default if no file name parameter
            {
                nlogConfigFileName = @"NLog.config";
            }

            if (string.IsNullOrEmpty(logFileName))// set to default if no file name parameter
            {
                logFileName = @"logfile_${shortdate}.log";
            }
            //we build the config file path relative to the path of the assembly - 
            //other options could include via environment variable etc - 
            string assemblyConfigFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), nlogConfigFileName);

            XmlLoggingConfiguration loggerConfig = new XmlLoggingConfiguration(assemblyConfigFile);
            //we need to set the file name dynamically as the layout renderer does not seem to work.
            FileTarget fileTarget = (FileTarget)loggerConfig.ConfiguredNamedTargets[0];

            //choose the log file name as the log file, change this to the name of config file if you always want the config file name to take precedence
            SimpleLayout fileNameLayout = new SimpleLayout();
            string configPath = Path.GetDirectoryName(assemblyConfigFile);
            // Places the log next to the config file, e.g.
            // "C:\Plugins\syncheadings_${shortdate}.log" when the assembly sits in C:\Plugins.
            fileNameLayout.Text = Path.Combine(configPath, logFileName);
            fileTarget.FileName = fileNameLayout;

            LogManager.Configuration = loggerConfig;

            logger = LogManager.GetLogger(name);
        }

        public void WriteFatalException(LogEventType eventType, Exception ex)
        {
            this.WriteLog(LogLevel.Fatal, eventType, ex.Message);
        }

        public void WriteInfo(LogEventType eventType)
        {
            this.WriteInfo(eventType, string.Empty);
        }

        public void WriteInfo(LogEventType eventType, string message)
        {
            this.WriteLog(LogLevel.Info, eventType, message);
        }

        public void WriteInfo(LogEventType eventType, string aitUser, int? objectId
            , string objectDescription)
        {
            this.WriteLog(LogLevel.Info, eventType, aitUser, objectId, objectDescription);
        }

        public void WriteInfo(LogEventType eventType, string aitUser, int? objectId
            , string objectDescription, string message)
        {
            this.WriteLog(LogLevel.Info, eventType, aitUser, objectId, objectDescription, message);
        }

        public void WriteLog(LogLevel level, LogEventType eventType)
        {
            this.WriteLog(level, eventType, string.Empty);
        }

        public void WriteLog(LogLevel level, LogEventType eventType, string message)
        {
            this.WriteLog(level, eventType, string.Empty, null, string.Empty, message);
        }

        public void WriteLog(LogLevel level, LogEventType eventType, string aitUser, int? objectId,
            string objectDescription)
        {
            this.WriteLog(level, eventType, aitUser, objectId, objectDescription, string.Empty);
        }

        public void WriteLog(LogLevel level, LogEventType eventType, string aitUser, int? objectId,
            string objectDescription, string message)
        {
            // Each call sets the same four custom properties, so the layout can refer to them for
            // every event, with empty or null values where the caller gave none.
            LogEventInfo theEvent = new LogEventInfo();
            theEvent.Level = level;
            theEvent.TimeStamp = System.DateTime.Now;
            theEvent.LoggerName = logger.Name;
            theEvent.Message = message;
            theEvent.Properties.Add("EventType", eventType);
            theEvent.Properties.Add("BelbedorUser", aitUser);
            theEvent.Properties.Add("ObjectId", objectId);
            theEvent.Properties.Add("ObjectDescription", objectDescription);

            //we want to wrap the NLog functionality entirely so we ensure the correct caller info is shown
            logger.Log(typeof(PluginLogger.LoggerWrapper), theEvent);
        }

        /// <summary>
        /// aitUser is not written; only "database:result" goes into the message.
        /// </summary>
        public void WriteLoginFailed(string aitUser, string databaseName, string result)
        {
            string message = databaseName + ":" + result;
            this.WriteLog(LogLevel.Error, LogEventType.LoginFailed, message);
        }

        public void WriteLoginSuccess(string aitUser, string database)
        {
            this.WriteLog(LogLevel.Info, LogEventType.Login, aitUser, null, null, database);
        }

        public void WriteResourceRead(string resourceName, string resourceValue)
        {
            string message = string.Format("'{0}' = '{1}'", resourceName, resourceValue);
            this.WriteInfo(LogEventType.ReadResource, message);
        }

        public void WriteSettingRead(string settingName, string settingValue)
        {
            string message = string.Format("'{0}' = '{1}'", settingName, settingValue);
            this.WriteInfo(LogEventType.ReadSetting, message);
        }
    }
}
