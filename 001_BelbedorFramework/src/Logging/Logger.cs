using log4net;
using System;

namespace Belbedor.Framework.Logging
{
    /// <summary>
    /// Implements a lightweight facade / wrapper around the log4net Logger class.
    /// </summary>
    public class Logger
    {
        private ILog _log;

        /// <summary>
        /// Initializes a new instance of the Logger class, using the supplied type as the name.
        /// </summary>
        /// <param name="type">The type that the Logger object refers to.</param>
        public Logger(Type type)
        {
            // The log4net logger is named after the full name of the supplied type.
            this._log = LogManager.GetLogger(type);
        }

        #region ILog members

        /// <summary>
        /// Log a message object with the Debug level.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        public void Debug(object message)
        {
            // Every logging call first asks LoggerManager to roll the log, so the roll check runs
            // before each write.
            LoggerManager.RollLog();
            this._log.Debug(message);
        }

        /// <summary>
        /// Log a message object with the Debug level including the stack
        /// trace of the Exception specified.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        /// <param name="exception">The exception to log, including stack trace.</param>
        public void Debug(object message, Exception exception)
        {
            LoggerManager.RollLog();
            this._log.Debug(message, exception);
        }

        /// <summary>
        /// Log a formatted message string with the Debug level.
        /// </summary>
        /// <param name="message">A string containing zero or more format items.</param>
        /// <param name="args">An Object array containing zero or more objects to format.</param>
        public void DebugFormat(string message, params object[] args)
        {
            LoggerManager.RollLog();
            this._log.DebugFormat(message, args);
        }

        #region Error

        /// <summary>
        /// Log a message object with the Error level.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        public void Error(object message)
        {
            LoggerManager.RollLog();
            this._log.Error(message);
        }

        /// <summary>
        /// Log a message object with the Error level including the stack
        /// trace of the Exception specified.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        /// <param name="exception">The exception to log, including stack trace.</param>
        public void Error(object message, Exception exception)
        {
            LoggerManager.RollLog();
            this._log.Error(message, exception);
        }

        /// <summary>
        /// Log a formatted message string with the Error level.
        /// </summary>
        /// <param name="message">A string containing zero or more format items.</param>
        /// <param name="args">An Object array containing zero or more objects to format.</param>
        public void ErrorFormat(string message, params object[] args)
        {
            LoggerManager.RollLog();
            this._log.ErrorFormat(message, args);
        }

        /// <summary>
        /// Log a message object with the Fatal level.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        public void Fatal(object message)
        {
		     LoggerManager.RollLog();
            this._log.Fatal(message);
        }

        /// <summary>
        /// Log a message object with the Fatal level including the stack
        /// trace of the Exception specified.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        /// <param name="exception">The exception to log, including stack trace.</param>
        public void Fatal(object message, Exception exception)
        {
		     LoggerManager.RollLog();
            this._log.Fatal(message, exception);
        }

        /// <summary>
        /// Log a formatted message string with the Fatal level.
        /// </summary>
        /// <param name="message">A string containing zero or more format items.</param>
        /// <param name="args">An Object array containing zero or more objects to format.</param>
        public void FatalFormat(string message, params object[] args)
        {
		     LoggerManager.RollLog();
            this._log.FatalFormat(message, args);
        }

        #endregion

        #region Info

        /// <summary>
        /// Log a message object with the Info level.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        public void Info(object message)
        {
		     LoggerManager.RollLog();
		     this._log.Info(message);
        }

        /// <summary>
        /// Log a message object with the Info level including the stack
        /// trace of the Exception specified.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        /// <param name="exception">The exception to log, including stack trace.</param>
        public void Info(object message, Exception exception)
        {
		     LoggerManager.RollLog();
            this._log.Info(message, exception);
        }

        /// <summary>
        /// Log a formatted message string with the Info level.
        /// </summary>
        /// <param name="message">A string containing zero or more format items.</param>
        /// <param name="args">An Object array containing zero or more objects to format.</param>
        public void InfoFormat(string message, params object[] args)
        {
		     LoggerManager.RollLog();
            this._log.InfoFormat(message, args);
        }

        #endregion

        #region Warn

        /// <summary>
        /// Log a message object with the Warn level.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        public void Warn(object message)
        {
		     LoggerManager.RollLog();
            this._log.Warn(message);
        }

        /// <summary>
        /// Log a message object with the Warn level including the stack
        /// trace of the Exception specified.
        /// </summary>
        /// <param name="message">The message object to log.</param>
        /// <param name="exception">The exception to log, including stack trace.</param>
        public void Warn(object message, Exception exception)
        {
		     LoggerManager.RollLog();
            this._log.Warn(message, exception);
        }

        /// <summary>
        /// Log a formatted message string with the Warn level.
        /// </summary>
        /// <param name="message">A string containing zero or more format items.</param>
        /// <param name="args">An Object array containing zero or more objects to format.</param>
        public void WarnFormat(string message, params object[] args)
        {
            LoggerManager.RollLog();
            this._log.WarnFormat(message, args);
        }

        #endregion

        #endregion

        #region Custom methods

        /// <summary>
        /// Unknown levels, including None and All, are logged at Info.
        /// </summary>
        public void Log(LogEntry entry)
        {
            LoggerManager.RollLog();

            switch(entry.Level)
            {
                case LogLevel.Debug:
                    this._log.Debug(entry.Message, entry.Exception);
                    break;
                case LogLevel.Error:
                    this._log.Error(entry.Message, entry.Exception);
                    break;
                case LogLevel.Fatal:
                    this._log.Fatal(entry.Message, entry.Exception);
                    break;
                case LogLevel.Warn:
                    this._log.Warn(entry.Message, entry.Exception);
                    break;
                default:
                    this._log.Info(entry.Message, entry.Exception);
                    break;
            }
        }

        #endregion
    }
}
