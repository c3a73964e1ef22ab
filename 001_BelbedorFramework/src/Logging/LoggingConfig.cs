/*
 * Holds the settings that LoggerManager uses to build its log4net setup: trace and file levels,
 * file roll mode, file name and folder. The values come from an XML file, whose root name, Version
 * attribute and child elements are checked and parsed here, or from the two-level constructor,
 * where name, folder and roll mode keep their defaults. Nothing changes them once built;
 * LoggerManager.ApplyConfiguration replaces the whole object.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Belbedor.Framework.Logging
{
	public class LoggingConfig
	{
		#region Private Consts

		private const string DEFAULT_FILE_LOG_FOLDER = "Logs";
		private const string DEFAULT_FILE_LOG_NAME = "log";
		
		private static class XmlElementNames
		{
			public const string Root = "LoggingConfig";
			public const string FileLog = "FileLog";
			public const string TraceLog = "TraceLog";
		}

		private static class XmlAttributeNames
		{
			public const string Version = "Version";
			public const string Name = "Name";
			public const string RollMode = "RollMode";
			public const string Level = "Level";
			public const string Folder = "Folder";
		}

		#endregion

		#region Private Properties

		/// <summary>
		/// Filled once by the static constructor; a file whose Version parses to anything else, for
		/// example "2.0", is refused.
		/// </summary>
		private static List<System.Version> _supportedFileVersions;

		#endregion

		#region Private Fields

		/// <summary>
		/// Neither constructor keeps these two level defaults: the two-level constructor sets both,
		/// and the file constructor sets None for a missing element. The file path also resets name
		/// and roll mode, so only Folder can fall back to its default there.
		/// </summary>
		private LogLevel   _traceLogLevel    = LogLevel.Debug;
		private LogLevel   _fileLogLevel     = LogLevel.Info;
		private FileLogRollMode _fileLogRollMode = FileLogRollMode.Daily;
		private string     _fileLogName      = DEFAULT_FILE_LOG_NAME;
		private string     _fileLogFolder    = DEFAULT_FILE_LOG_FOLDER;

		#endregion

		#region Constructor

		public LoggingConfig(string path)
		{
			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				// Stops the parser from fetching external DTDs or entities named in the file.
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(File.ReadAllText(path));

				LoadXml(xmlDoc.DocumentElement);
			}
			catch (System.Exception e)
			{
				// Every failure, including a missing file and a LoggingException from LoadXml,
				// comes out as one LoggingException with the cause inside;
				// LoggerManager.ReadConfigFromFile catches it and records an error.
				throw new LoggingException("Logging config file format invalid.", e);
			}
		}

		public LoggingConfig(LogLevel traceLogLevel, LogLevel fileLogLevel)
		{
			_traceLogLevel = traceLogLevel;
			_fileLogLevel = fileLogLevel;
		}

		static LoggingConfig()
		{
			_supportedFileVersions = new List<System.Version>();
			_supportedFileVersions.Add(new System.Version("1.0"));
		}

		#endregion

		#region Public Properties

		public LogLevel TraceLogLevel
		{
			get { return _traceLogLevel; }
		}

		public LogLevel FileLogLevel
		{
			get { return _fileLogLevel; }
		}

		public FileLogRollMode FileLogRollMode
		{
			get { return _fileLogRollMode; }
		}

		public string FileLogName
		{
			get { return _fileLogName; }
		}

		public string FileLogFolder
		{
			get { return _fileLogFolder; }
		}


		#endregion

		#region Private Methods

		private void LoadXml(XmlElement configElem)
		{
			if (configElem.Name != XmlElementNames.Root)
			{
				throw new LoggingException("Failed to read logging config file.");
			}

			// A missing Version attribute throws NullReferenceException here, outside the try
			// below, and the constructor's catch wraps it.
			System.Version version = new System.Version(configElem.Attributes["Version"].Value);
			if (!_supportedFileVersions.Contains(version))
			{
				throw new LoggingException(string.Format("Logging config file version {0} is not supported.", version));
			}

			try
			{
				// read elements
				XmlElement traceLog = configElem[XmlElementNames.TraceLog];
				// A missing TraceLog or FileLog element, or one without Level, gives None, and
				// LoggerManager then adds no appender for that output.
				_traceLogLevel = GetLogLevel(traceLog);

				XmlElement fileLog = configElem[XmlElementNames.FileLog];
				_fileLogLevel = GetLogLevel(fileLog);

				if (fileLog != null && fileLog.Attributes[XmlAttributeNames.Name] != null)
				{
					_fileLogName = fileLog.Attributes[XmlAttributeNames.Name].Value;
				}
				else
				{
					_fileLogName = DEFAULT_FILE_LOG_NAME;
				}

				if (fileLog != null && fileLog.Attributes[XmlAttributeNames.Folder] != null)
				{
					_fileLogFolder = fileLog.Attributes[XmlAttributeNames.Folder].Value;
				}

				if (fileLog != null && fileLog.Attributes[XmlAttributeNames.RollMode] != null)
				{
					_fileLogRollMode = ParseFileLogRollMode(fileLog.Attributes[XmlAttributeNames.RollMode].Value);
				}
				else
				{
					_fileLogRollMode = FileLogRollMode.Daily;
				}
			}
			catch (System.Exception e)
			{
				throw new LoggingException("Logging config file format invalid.", e);
			}
		}

		private LogLevel GetLogLevel(XmlElement logElem)
		{
			if (logElem != null && logElem.Attributes[XmlAttributeNames.Level] != null)
			{
				return ParseLogLevel(logElem.Attributes[XmlAttributeNames.Level].Value);
			}
			return LogLevel.None;
		}

		private LogLevel ParseLogLevel(string logLevel)
		{
			// Matching ignores case; "WARNING" maps to Warn, and any text not listed maps to None.
			switch (logLevel.ToUpper())
			{
				case "FATAL":
					return LogLevel.Fatal;
				case "ERROR":
					return LogLevel.Error;
				case "WARNING":
					return LogLevel.Warn;
				case "INFO":
					return LogLevel.Info;
				case "DEBUG":
					return LogLevel.Debug;
				case "ALL":
					return LogLevel.All;
				case "NONE":
				default:
					return LogLevel.None;
			}
		}

		private FileLogRollMode ParseFileLogRollMode(string rollMode)
		{
			// Roll mode text that is not recognised falls back to Daily, the same value used when
			// the attribute is absent.
			switch (rollMode.ToLower())
			{
				case "daily":
					return FileLogRollMode.Daily;
				case "everyexecution":
					return FileLogRollMode.EveryExecution;
				default:
					return FileLogRollMode.Daily;
			}
		}

		/// <summary>
		/// With both levels None, LoggerManager adds no appenders, creates no log folder and keeps
		/// the global level at Fatal.
		/// </summary>
		public static LoggingConfig GetDefault()
		{
			return new LoggingConfig(LogLevel.None, LogLevel.None);
		}
		#endregion
	}
}
