/*
 * Five HTTP request methods, GET being the zero default value.
 */
namespace Belbedor.Framework.TestHelpers.HttpSimulation
{
    public enum HttpVerb
    {
        GET,
        HEAD,
        POST,
        PUT,
        DELETE
    }
}
