/*
 * Log file roll modes; numbering starts at 1, so default(FileLogRollMode) matches no member.
 */
namespace Belbedor.Framework.Logging
{
    public enum FileLogRollMode
    {
        Daily = 1,
        EveryExecution
    }
}
