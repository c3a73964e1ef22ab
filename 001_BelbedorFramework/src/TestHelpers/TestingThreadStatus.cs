/*
 * Lifecycle states a TestingThread reports, starting at Created.
 */
namespace Belbedor.Framework.TestHelpers
{
    public enum TestingThreadStatus
    {
        Created,
        Started,
        Aborted
    }
}
