using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace Belbedor.Framework.Logging
{
    /// <summary>
    /// Daily starts at 1, so 0 is not a defined mode.
    /// </summary>
    public enum FileLogRollMode
    {
        Daily = 1,
        EveryExecution
    }
}
