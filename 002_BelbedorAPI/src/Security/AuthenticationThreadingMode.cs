/*
 * Internal choice of one user per application or one per thread.
 */
namespace Belbedor.API.Security
{
    enum AuthenticationThreadingMode
    {
        UserPerApplication,

        UserPerThread
    }
}
