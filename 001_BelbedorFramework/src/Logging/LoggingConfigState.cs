/*
 * Logging configuration sources, with Default as the zero value.
 */
namespace Belbedor.Framework.Logging
{
    public enum LoggingConfigState
    {
        Default,
        File,
        Programmatic
    }
}
