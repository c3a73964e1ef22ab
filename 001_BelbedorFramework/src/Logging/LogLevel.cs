using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace Belbedor.Framework.Logging
{
    /// <summary>
    /// Declared from least to most verbose, with None and All as ends.
    /// </summary>
    public enum LogLevel
    {
        None,
        Fatal,
        Error,
        Warn,
        Info,
        Debug,
        All
    }
}
