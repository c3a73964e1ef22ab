/*
 * Describes one server endpoint: its type, fixed at construction, plus settable enabled and secure
 * flags. The two-argument constructor always starts an endpoint as not secure.
 */
namespace Belbedor.API.Server
{
    class APIServerEndpointConfiguration
    {
        public APIServerEndpointConfiguration()
        {
        } 
        
        public APIServerEndpointConfiguration(APIServerEndpointType endpointType, bool isEnabled)
        {
            Type = endpointType;
            IsEnabled = isEnabled;
            IsSecure = false;
        }

        public APIServerEndpointType Type { get; private set; }
        public bool IsEnabled { get; set; }
        public bool IsSecure { get; set; }
    }
}
