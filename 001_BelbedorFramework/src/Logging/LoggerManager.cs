using System.Collections.Generic;
using Belbedor.Framework.Properties;
using System.IO;
using System.Text;
using log4net.Config;

namespace Belbedor.Framework.Logging
{
	/// <summary>
	/// Configuration is chosen once, in the static constructor, from a file or a default.
	/// ApplyConfiguration replaces it later.
	/// </summary>
	public static class LoggerManager
	{
		#region Private Constants

		private const string LOGVIEWER_FILENAME = "BelbedorLogViewer-{0}.html";
		private const string LOG_DATA_EXTENSION = ".alg";

		#endregion

		#region Private Static Constants

		private static readonly string[] CONFIG_FILE_PATHS = new[] { Path.Combine("Config", "Logging.config"), "Logging.config" };

		#endregion

		#region Private Static Fields

		private static Logger _logger = null;

		private static Dictionary<System.Type, Logger> _loggers = null;

		private static readonly object _loggersLock = new object();

		private static LoggingConfig _loggingConfig = null;

		private static LogLevel _globalLogLevel = LogLevel.Fatal;

		private static System.DateTime _loggingDate;

		#endregion

		#region Constructor

		/// <summary>
		/// Messages are buffered until Setup has run, because _logger does not exist before then.
		/// </summary>
		static LoggerManager()
		{
			_loggers = new Dictionary<System.Type, Logger>();
			_loggingDate = System.DateTime.Today;

			// List of message to log after logging is set up
			List<LogEntry> messagesToLog = new List<LogEntry>();

			// try reading logging config from file
			if (ReadConfigFromFile(ref messagesToLog))
			{
				ConfigState = LoggingConfigState.File;
			}
			else
			{
				// fall back to default config if no config file
				ConfigState = LoggingConfigState.Default;
				// The default turns off both file and trace logging.
				_loggingConfig = LoggingConfig.GetDefault();
			}

			// perform 'generic' logging setup
			Setup(ref messagesToLog);

			// log stored messages
			foreach (var message in messagesToLog)
			{
				_logger.Log(message);
			}
		}

		#endregion

		#region Public Properties

		public static LoggingConfig LoggingConfig
		{
			get { return _loggingConfig; }
		}

		public static LoggingConfigState ConfigState { get; private set; }

		public static LogLevel GlobalLogLevel
		{
			get { return _globalLogLevel; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Applies a configuration by code to the log system
		/// </summary>
		/// <param name="config"></param>
		public static void ApplyConfiguration(LoggingConfig config)
		{
			// Clears cached loggers, so loggers obtained before this call are no longer returned
			// by GetLogger.
			ConfigState = LoggingConfigState.Programmatic;
			_loggingConfig = config;
			_loggers = new Dictionary<System.Type, Logger>();

			// list of message to log after logging is set up
			List<LogEntry> messagesToLog = new List<LogEntry>();

			// perform 'generic' logging setup
			Setup(ref messagesToLog);

			// log stored messages
			foreach (var message in messagesToLog)
			{
				_logger.Log(message);
			}
		}

		/// <summary>
		/// Creates one Logger per type and reuses it. The dictionary is locked, so concurrent first
		/// calls get the same Logger.
		/// </summary>
		public static Logger GetLogger(System.Type type)
		{
			lock (_loggersLock)
			{
				if (!_loggers.ContainsKey(type))
				{
					_loggers[type] = new Logger(type);
				}

				return _loggers[type];
			}
		}

		/// <summary>
		/// Every Logger call runs it first. With Daily roll mode it reconfigures log4net on the
		/// first call after midnight, so the file name picks up the new date.
		/// </summary>
		public static void RollLog()
		{
			if (_loggingConfig.FileLogRollMode == FileLogRollMode.Daily && System.DateTime.Today != _loggingDate)
			{
				_loggingDate = System.DateTime.Today;
				ConfigureLog4Net(_loggingConfig);
				
				_logger.InfoFormat("Switching log file, day has changed to \"{0}\"", _loggingDate.ToShortDateString());
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Tries each path in order and stops at the first file that loads. Each missing file adds
		/// its own "not found" entry, and a failed parse adds an error and moves on to the next
		/// path.
		/// </summary>
		private static bool ReadConfigFromFile(ref List<LogEntry> messagesToLog)
		{
			if (messagesToLog == null)
			{
				messagesToLog = new List<LogEntry>();
			}

			bool configRead = false;
			string configFile = string.Empty;

			// iterate config files in order
			foreach (var configPath in CONFIG_FILE_PATHS)
			{
				// make compatible path
				var filePath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, configPath);

				// if config file found
				if (File.Exists(filePath))
				{
					// try loading config object from file
					try
					{
						_loggingConfig = new LoggingConfig(filePath);
						configRead = true;

						// store config file name
						configFile = filePath;

						// store application log message
						messagesToLog.Add(new LogEntry { Level = LogLevel.Info, Message = string.Format("Logging configured with file \"{0}\"", configFile) });

						// reading succesfull - no need to look for other file
						break;
					}
					catch (System.Exception e)
					{
						// store application log message
						messagesToLog.Add(new LogEntry { Level = LogLevel.Error, Message = string.Format("Error reading logging configuration from file \"{0}\".", filePath), Exception = e });
					}
				}
				else
				{
					// store application log message
					messagesToLog.Add(new LogEntry { Level = LogLevel.Info, Message = "No logging configuration file found." });
				}
			}

			return configRead;
		}

		private static void Setup(ref List<LogEntry> messagesToLog)
		{
			if (messagesToLog == null)
			{
				messagesToLog = new List<LogEntry>();
			}

			// create log directory if it doesn't exist
			var logPath = GetFileLogPath();
			// The folder is created only when file logging is on. A failure is logged rather than
			// thrown.
			if (_loggingConfig.FileLogLevel != LogLevel.None && !Directory.Exists(logPath))
			{
				try
				{
					Directory.CreateDirectory(logPath);
				}
				catch (System.Exception e)
				{
					messagesToLog.Add(new LogEntry { Level = LogLevel.Error, Message = string.Format("File log path \"{0}\" could not be created.", logPath), Exception = e });
				}
			}

			// set the global log level
			SetGlobalLogLevel(_loggingConfig);

			// configure log4net system
			ConfigureLog4Net(_loggingConfig);

			// get logger for current type
			_logger = GetLogger(typeof(LoggerManager));
		}

		/// <summary>
		/// A relative folder resolves under the application base directory.
		/// </summary>
		private static string GetFileLogPath()
		{
			return Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, _loggingConfig.FileLogFolder);
		}

		private static string GetFileLogDataFilePath()
		{
			// Example: folder "Logs", name "log" on 2024-03-05 gives
			// "<base>\Logs\log_2024-03-05.alg".
			return Path.Combine(GetFileLogPath(), _loggingConfig.FileLogName + "_" + _loggingDate.ToString("yyyy-MM-dd") + LOG_DATA_EXTENSION);
		}

		/// <summary>
		/// Takes the higher of the file and trace levels, starting from Fatal, so the root level
		/// never drops below Fatal. None falls back to Fatal.
		/// </summary>
		private static void SetGlobalLogLevel(LoggingConfig loggingConfig)
		{
			_globalLogLevel = LogLevel.Fatal;
			if (loggingConfig.FileLogLevel > _globalLogLevel)
			{
				_globalLogLevel = loggingConfig.FileLogLevel;
			}

			if (loggingConfig.TraceLogLevel > _globalLogLevel)
			{
				_globalLogLevel = loggingConfig.TraceLogLevel;
			}

			if (_globalLogLevel == LogLevel.None)
			{
				_globalLogLevel = LogLevel.Fatal;
			}
		}

		private static void ConfigureLog4Net(LoggingConfig loggingConfig)
		{
			// 1. Load template log4net config XML
			var log4netConfig = Resources.log4netConfigTemplate;

			// 2. Replace handlebars with runtime values...

			// File Log Name
			var logFilePath = GetFileLogDataFilePath();
			// The template's placeholders are replaced by plain text, so values containing XML
			// special characters would go in unescaped.
			log4netConfig = log4netConfig.Replace("{FileLogName}", logFilePath);

			// File Log Level
			log4netConfig = log4netConfig.Replace("{FileLogLevel}", LogLevelForLog4Net(loggingConfig.FileLogLevel));

			// Trace Log Level
			log4netConfig = log4netConfig.Replace("{TraceLogLevel}", LogLevelForLog4Net(loggingConfig.TraceLogLevel));

			// Appenders
			var appenders = string.Empty;
			// An output is referenced only when its level is not None. With both off, the appender
			// list is empty.
			if (loggingConfig.TraceLogLevel != LogLevel.None)
			{
				appenders += "<appender-ref ref=\"TraceAppender\" />";
			}

			if (loggingConfig.FileLogLevel != LogLevel.None)
			{
				appenders += "<appender-ref ref=\"XmlFileAppender\" />";
			}

			log4netConfig = log4netConfig.Replace("{Appenders}", appenders);

			// Global-Log-Level
			log4netConfig = log4netConfig.Replace("{GlobalLogLevel}", LogLevelForLog4Net(_globalLogLevel));

			// 3. Configure log4net with the resulting config XML...
			XmlConfigurator.Configure(new MemoryStream(Encoding.Default.GetBytes(log4netConfig)));

			if (loggingConfig.FileLogLevel != LogLevel.None)
			{
				EnsureLogViewer(logFilePath);
			}
		}

		/// <summary>
		/// The viewer page is named after the data file with dots turned into dashes. Example:
		/// log_2024-03-05.alg gives BelbedorLogViewer-log_2024-03-05-alg.html in the same folder.
		/// It is rewritten on every configure.
		/// </summary>
		private static void EnsureLogViewer(string logFileName)
		{
			try
			{
				var logFilePath = Path.GetDirectoryName(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, logFileName));
				var logFileNameOnly = Path.GetFileName(logFileName);
				var viewFilePath = Path.Combine(logFilePath, string.Format(LOGVIEWER_FILENAME, logFileNameOnly.Replace('.', '-')));
				File.WriteAllText(viewFilePath, Resources.BelbedorLogViewer.Replace("{LogDataFileName}", logFileNameOnly));
			}
			catch (System.Exception e)
			{
				// During the first Setup, _logger is still unset, so a failure here goes
				// unreported.
				if (_logger != null)
				{
					_logger.Error(string.Format("Log viewer could not be created"), e);
				}
			}
		}

		private static string LogLevelForLog4Net(LogLevel logLevel)
		{
			switch (logLevel)
			{
				case LogLevel.Debug:
					return "DEBUG";
				case LogLevel.Info:
					return "INFO";
				case LogLevel.Warn:
					return "WARN";
				case LogLevel.Error:
					return "ERROR";
				case LogLevel.Fatal:
					return "FATAL";
				case LogLevel.All:
					return "ALL";
				case LogLevel.None:
				default:
					return "NONE";
			}
		}

		#endregion
	}
}
