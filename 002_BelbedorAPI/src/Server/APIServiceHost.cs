/*
 * WCF service host that builds the endpoints for one service instance marked with
 * APIServiceAttribute, driven by an APIServerConfiguration. Base addresses come from the caller or
 * from GetBaseAddresses, which joins the configured HTTP and TCP roots with the attribute's
 * Address. The constructor then adds, when each is enabled, SOAP, JSON and ASP.NET Ajax endpoints
 * plus a metadata behavior under an http or https address, and a net.tcp endpoint under a net.tcp
 * address. A missing base address for an enabled transport is logged as an error rather than
 * thrown, so the host is still built with whatever endpoints could be made.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using Belbedor.API.Security;
using Belbedor.API.Services;
using Belbedor.Framework.Logging;
using Belbedor.Framework.Wcf;

namespace Belbedor.API.Server
{
    class APIServiceHost : ServiceHost
    {
        private static readonly Logger _logger = LoggerManager.GetLogger(typeof(APIServiceHost));

        /// <summary>
        /// Passing null makes the other constructor derive the base addresses from the
        /// configuration.
        /// </summary>
        public APIServiceHost(ServiceBase serviceInstance, APIServerConfiguration configuration)
            : this(serviceInstance, configuration, null) // Sets the default base addresses.
        {
        }

        public APIServiceHost(ServiceBase serviceInstance, APIServerConfiguration configuration, Uri[] baseAddresses)
            : base(serviceInstance, baseAddresses ?? GetBaseAddresses(serviceInstance, configuration))
        {
            // The base call receives the computed addresses inline, but this parameter is still
            // null, so they are computed again for the scheme lookups below.
            if (baseAddresses == null)
                baseAddresses = GetBaseAddresses(serviceInstance, configuration);

            // Throws ArgumentException when the service type lacks APIServiceAttribute; the
            // attribute's Contract is the contract type of every endpoint added below.
            APIServiceAttribute serviceAttribute = GetApiServiceAttribute(serviceInstance);

            _logger.InfoFormat("Creating endpoints for \"{0}\" service.", serviceAttribute.Address);
            if (configuration.HttpIsEnabled())
            {
                // The first http or https address is used to check that one exists and to pick the
                // metadata GET flag; WCF resolves each relative endpoint address against the base
                // address whose scheme matches that endpoint's binding.
                Uri httpBaseAddress = baseAddresses.Where(a => (a.Scheme == "http" || a.Scheme == "https")).FirstOrDefault();
                if (httpBaseAddress == null)
                {
                    _logger.ErrorFormat("No base address supplied for HTTP service endpoint.  Check Service configuration if self-hosted, or IIS configuration otherwise.");
                }
                else
                {
                    // Create the HTTP-based endpoints for this service if configured.
                    if (configuration.Endpoints[APIServerEndpointType.Soap].IsEnabled)
                    {
                        WSHttpBinding soapBinding = new WSHttpBinding();
                        if (configuration.Endpoints[APIServerEndpointType.Soap].IsSecure)
                        {
                            // With IsSecure the SOAP binding uses transport (HTTPS) security with
                            // no client or proxy credentials, so it resolves against an https base
                            // address.
                            soapBinding.Security.Mode = SecurityMode.Transport;
                            soapBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
                            soapBinding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;
                        }
                        soapBinding.Name = "SOAP";
                        soapBinding.AllowCookies = true;
                        soapBinding.Namespace = Constants.ServiceNamespace;
                        // 1024 * 1024 * 1024 = 1,073,741,824 bytes is the largest message
                        // accepted; the JSON and TCP bindings set the same limit.
                        soapBinding.MaxReceivedMessageSize = 1024 * 1024 * 1024; // 1 GB
                        ServiceEndpoint soapEndpoint = AddServiceEndpoint(serviceAttribute.Contract, soapBinding, "soap");
                        soapEndpoint.Behaviors.Add(new CustomFaultErrorBehavior());
                        _logger.InfoFormat("Creating SOAP service endpoint at address: \"{0}\".", soapEndpoint.ListenUri);
                    }

                    if (configuration.Endpoints[APIServerEndpointType.Json].IsEnabled)
                    {
                        bool useSecureHttps = configuration.Endpoints[APIServerEndpointType.Json].IsSecure;
                        // HttpsTransportBindingElement derives from HttpTransportBindingElement,
                        // so one variable covers both the secure and the plain case.
                        HttpTransportBindingElement httpTransport = useSecureHttps ? new HttpsTransportBindingElement() : new HttpTransportBindingElement();
                        httpTransport.ManualAddressing = true;
                        httpTransport.MaxReceivedMessageSize = 1024*1024*1024; // 1 GB

                        // Create a binding with the encoding and message format. It is built from
                        // its elements, as Mono gives a binding filled in later no scheme.
                        CustomBinding jsonBinding = new CustomBinding(new CrossDomainMessageEncodingBindingElement(), httpTransport);
                        jsonBinding.Name = "JSON";

                        // Add a JSON endpoint.
                        ServiceEndpoint jsonEndpoint = AddServiceEndpoint(serviceAttribute.Contract, jsonBinding, "json");

                        WebHttpBehavior jsonBehavior = new WebHttpBehavior();
                        // Wrapped style wraps requests and responses in an object keyed by
                        // operation and parameter names instead of a bare value; JSON is used in
                        // both directions.
                        jsonBehavior.DefaultBodyStyle = WebMessageBodyStyle.Wrapped;
                        jsonBehavior.DefaultOutgoingRequestFormat = WebMessageFormat.Json;
                        jsonBehavior.DefaultOutgoingResponseFormat = WebMessageFormat.Json;
                        jsonEndpoint.Behaviors.Add(jsonBehavior);
                        jsonEndpoint.Behaviors.Add(new WrappedJsonRequestBehavior());
                        jsonEndpoint.Behaviors.Add(new CustomJsonErrorBehavior());
                        // Add support for cross-domain access to this JSON endpoint.
                        jsonEndpoint.Behaviors.Add(new CrossDomainAjaxRequestBehavior(WcfUserCredentialsProvider.TokenName));

                        _logger.InfoFormat("Creating JSON service endpoint at address: \"{0}\"", jsonEndpoint.ListenUri);
                    }

                    if (configuration.Endpoints[APIServerEndpointType.AspNetAjax].IsEnabled)
                    {
                        WebHttpBinding aspNetAjaxBinding = new WebHttpBinding();
                        aspNetAjaxBinding.Name = "ASPAjax";
                        aspNetAjaxBinding.AllowCookies = true;
                        aspNetAjaxBinding.Namespace = Constants.ServiceNamespace;
                        ServiceEndpoint aspNetAjaxEndpoint = AddServiceEndpoint(serviceAttribute.Contract, aspNetAjaxBinding, "aspajax");
                        aspNetAjaxEndpoint.Behaviors.Add(new WebScriptEnablingBehavior());
                        _logger.InfoFormat("Creating ASP.Net Ajax service endpoint at address: \"{0}\".", aspNetAjaxEndpoint.ListenUri);
                    }

                    // Allow service Meta-data download via HTTP GET.
                    ServiceMetadataBehavior serviceMetadataBehavior = new ServiceMetadataBehavior();
                    // Exactly one GET flag is true, matching the scheme of the chosen base
                    // address; an https base, for example, enables only HttpsGetEnabled.
                    serviceMetadataBehavior.HttpGetEnabled = httpBaseAddress.Scheme == "http";
                    serviceMetadataBehavior.HttpsGetEnabled = httpBaseAddress.Scheme == "https";
                    Description.Behaviors.Add(serviceMetadataBehavior);
                    _logger.Info("Creating Metadata Exchange endpoint.");
                }
            }

            // Create the TCP-based endpoints for this service if configured.
            if (configuration.Endpoints[APIServerEndpointType.Tcp].IsEnabled)
            {
                // With the two-argument constructor a net.tcp address exists only when the TCP
                // endpoint is enabled and TcpBaseAddress is set.
                Uri tcpBaseAddress = baseAddresses.Where(a => (a.Scheme == "net.tcp")).FirstOrDefault();
                if (tcpBaseAddress == null)
                {
                    _logger.ErrorFormat("No base address supplied for TCP service endpoint.  Check Service configuration if self-hosted, or IIS configuration otherwise.");
                }
                else
                {
                    NetTcpBinding netTcpBinding = new NetTcpBinding();
                    netTcpBinding.Name = "NetTcp";
                    netTcpBinding.Namespace = Constants.ServiceNamespace;
                    // Raising MaxArrayLength to Int32.MaxValue lets large byte arrays, such as
                    // file content, pass the reader quota, which is otherwise far below the 1 GB
                    // message limit.
                    netTcpBinding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
                    netTcpBinding.MaxReceivedMessageSize = 1024 * 1024 * 1024; // 1 GB
                    netTcpBinding.MaxConnections = 1000;
                    netTcpBinding.ListenBacklog = 1000;
                    // Throttling is a service behavior, so although it is added only in this
                    // branch it limits the whole host: 16 concurrent calls, 116 instances and 100
                    // sessions.
                    Description.Behaviors.Add(new ServiceThrottlingBehavior
                    {
                        MaxConcurrentCalls = 16*1,
                        MaxConcurrentInstances = 16*1 + 100,
                        MaxConcurrentSessions = 100
                    });
                    // An empty relative address places the TCP endpoint directly at the net.tcp
                    // base address.
                    ServiceEndpoint netTcpEndpoint = AddServiceEndpoint(serviceAttribute.Contract, netTcpBinding, String.Empty);
                    _logger.InfoFormat("Creating TCP service endpoint at address: {0}", netTcpEndpoint.ListenUri);
                }
            }

            // Find comes before Add because the behaviors collection is keyed by type and a
            // ServiceDebugBehavior already present cannot be added a second time; in both branches
            // exception details are kept out of faults.
            var debug = Description.Behaviors.Find<ServiceDebugBehavior>();
            if (debug == null)
            {
                debug = new ServiceDebugBehavior() { IncludeExceptionDetailInFaults = false };
                Description.Behaviors.Add(debug);
            }
            else
            {
                debug.IncludeExceptionDetailInFaults = false;
            }
            // Set default namespace.
            Description.Namespace = Constants.ServiceNamespace;
        }

        /// <summary>
        /// Looks up APIServiceAttribute on the runtime type, inherited ones included, and uses the
        /// first match.
        /// </summary>
        private static APIServiceAttribute GetApiServiceAttribute(ServiceBase serviceInstance)
        {
            Type serviceType = serviceInstance.GetType();
            var serviceTypeAttributes = serviceType.GetCustomAttributes(typeof(APIServiceAttribute), true);
            if (serviceTypeAttributes.Length == 0)
                throw new ArgumentException("Service provided must have the APIServiceAttribute specified.", "serviceInstance");
            return (APIServiceAttribute) serviceTypeAttributes[0];
        }

        /// <summary>
        /// Builds at most two base addresses, HTTP when HTTP is enabled and a root is configured,
        /// TCP when the TCP endpoint is enabled and a root is configured; with neither it returns
        /// an empty array.
        /// </summary>
        private static Uri[] GetBaseAddresses(ServiceBase serviceInstance, APIServerConfiguration configuration)
        {
            APIServiceAttribute serviceTypeAttribute = GetApiServiceAttribute(serviceInstance);
            
            // Get the base addresses from the appropriate configuration endpoints.
            var baseAddresses = new List<Uri>();
            if (configuration.HttpIsEnabled() && configuration.HttpBaseAddress != null)
            {
                string httpBaseAddress = configuration.HttpBaseAddress.ToString();
                // The trailing slash makes the service Address a path segment: a root ending in
                // api becomes api/ and, with Address File, api/File.
                if (!httpBaseAddress.EndsWith("/"))
                    httpBaseAddress += "/";
                baseAddresses.Add(new Uri(httpBaseAddress + serviceTypeAttribute.Address));
            }
            if (configuration.Endpoints[APIServerEndpointType.Tcp].IsEnabled && configuration.TcpBaseAddress != null)
            {
                string tcpBaseAddress = configuration.TcpBaseAddress.ToString();
                if (!tcpBaseAddress.EndsWith("/"))
                    tcpBaseAddress += "/";
                baseAddresses.Add(new Uri(tcpBaseAddress + serviceTypeAttribute.Address));
            }
            return baseAddresses.ToArray();
        }
    }
}
