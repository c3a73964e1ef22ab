namespace Belbedor.API.Configuration
{
    /// <summary>
    /// When to log API output.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// No logging.
        /// </summary>
        None,
        /// <summary>
        /// Fatal only.
        /// </summary>
        Fatal,
        /// <summary>
        /// Error only.
        /// </summary>
        Error,
        /// <summary>
        /// Warning only.
        /// </summary>
        Warn,
        /// <summary>
        /// Information only.
        /// </summary>
        Info,
        /// <summary>
        /// Debug only.
        /// </summary>
        Debug,
        /// <summary>
        /// Log everything.
        /// </summary>
        All
    }
} 
