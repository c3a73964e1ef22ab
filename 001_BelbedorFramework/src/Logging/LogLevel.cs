/*
 * Log severities ordered from None through Fatal up to All.
 */
namespace Belbedor.Framework.Logging
{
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
