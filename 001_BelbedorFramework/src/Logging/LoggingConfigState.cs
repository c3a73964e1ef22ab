using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace Belbedor.Framework.Logging
{
    /// <summary>
    /// Where the logging configuration came from.
    /// </summary>
    public enum LoggingConfigState
    {
        Default,
        File,
        Programmatic
    }
}
