/*
 * Makes a web endpoint answer CORS preflight requests and add CORS headers to its replies.
 * ApplyDispatchBehavior installs a selector that sends every OPTIONS request to an added "Options"
 * operation. That operation's invoker does nothing, and its formatter tags the request and returns
 * a reply with no body. All other requests go through the normal web operation selection. A
 * message inspector then adds the Access-Control headers to every reply from the endpoint, not
 * only to OPTIONS replies.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;

namespace Belbedor.Framework.Wcf
{
    /// <summary>
    /// Generates response to an options method with CORS headers to enabled cross domain
    /// Ajax requests.
    /// </summary>
    public class CrossDomainAjaxRequestBehavior : IEndpointBehavior
    {
        private string _extraAllowHeaders = string.Empty;

        /// <summary>
        /// Comma-separated header names added to the fixed Access-Control-Allow-Headers list; null
        /// or empty adds nothing.
        /// </summary>
        public CrossDomainAjaxRequestBehavior(string extraAllowHeaders)
        {
            _extraAllowHeaders = extraAllowHeaders;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // Replaces the endpoint's selector; requests other than OPTIONS still reach the base
            // web selector through it.
            endpointDispatcher.DispatchRuntime.OperationSelector = new OptionsOperationSelector(endpoint);

            // Must equal OptionsOperationSelector.OptionsOperationName, because the selector
            // returns that string and the dispatcher looks the operation up by that name.
            string name = "Options";
            // Example: contract namespace "urn:api" and contract "IOrders" give
            // "urn:api/IOrders/Options", with reply action "OptionsResponse".
            string action = endpointDispatcher.ContractNamespace + "/" + endpointDispatcher.ContractName + "/" + name;
            string replyAction = name + "Response";
            DispatchOperation dispatchOperation = new DispatchOperation(endpointDispatcher.DispatchRuntime, name, action, replyAction);
            dispatchOperation.Invoker = new OperationInvokerDoNothing();
            dispatchOperation.Formatter = new OptionsMessageFormatter(replyAction);
            endpointDispatcher.DispatchRuntime.Operations.Add(dispatchOperation);

            // Registered for the whole endpoint, so it also runs on replies from ordinary
            // operations.
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new AppendCrossDomainHeadersMessageInspector(_extraAllowHeaders));
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
	
	#region Internal classes

    /// <summary>
    /// Do Nothing invoker
    /// </summary>
    internal class OperationInvokerDoNothing : IOperationInvoker
    {
        public object[] AllocateInputs()
        {
            // The Options operation takes no parameters, so the input array is empty.
            return new object[0];
        }

        public object Invoke(object instance, object[] inputs, out object[] outputs)
        {
            outputs = new object[0];
            return null;
        }

        public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
        {
            return null;
        }

        public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
        {
            outputs = new object[0];
            return null;
        }

        public bool IsSynchronous
        {
            // Because this reports synchronous, the dispatcher calls Invoke and does not use the
            // Begin/End pair.
            get { return true; }
        }
    }


    internal class OptionsMessageFormatter : IDispatchMessageFormatter
    {
        /// <summary>
        /// A property added to messages that have been created by <see cref="OptionsOperationSelector"/> 
        /// </summary>
        public const string OptionsMessagePropertyName = "optionsmessage";

        /// <summary>
        /// The action to use when creating a reply message
        /// </summary>
        private string _responseActionName = string.Empty;

        public OptionsMessageFormatter(string responseActionName)
        {
            _responseActionName = responseActionName;
        }

        /// <summary>
        /// Adds a message property to indicate that this is an options message
        /// </summary>
        /// <param name="message"></param>
        /// <param name="parameters"></param>
        public void DeserializeRequest(Message message, object[] parameters)
        {
            // Leaves the empty parameter array as it is and only tags the message.
            message.Properties[OptionsMessagePropertyName] = "true";
        }

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            // Ignores result and parameters; the reply carries the given action and no body.
            return Message.CreateMessage(messageVersion, _responseActionName);
        }
    }


    /// <summary>
    /// Operation Selector that checks for OPTION method to handle auto response.
    /// </summary>
    internal class OptionsOperationSelector : WebHttpDispatchOperationSelector
    {
        public const string OptionsOperationName = "Options";

        public OptionsOperationSelector(ServiceEndpoint endpoint) : base(endpoint) { }

        protected override string SelectOperation(ref Message message, out bool uriMatched)
        {
            HttpRequestMessageProperty request = (HttpRequestMessageProperty)message.Properties[HttpRequestMessageProperty.Name];
            // The method name is compared case-sensitively, so only "OPTIONS" in capitals is
            // caught.
            if (request.Method == "OPTIONS")
            {
                // Reports a URI match for any path sent with OPTIONS, so the request is not
                // treated as unmatched.
                uriMatched = true;
                return OptionsOperationName;
            }

            string operationName = base.SelectOperation(ref message, out uriMatched);
            return operationName;
        }
    }

    internal class AppendCrossDomainHeadersMessageInspector : IDispatchMessageInspector
    {
        private string _allowHeaders = "";

        public AppendCrossDomainHeadersMessageInspector(string extraAllowHeaders)
        {
            // These headers are always allowed. Example: extra "Authorization" gives
            // "X-Requested-With,If-Modified-Since,Accept,Content-Type,Authorization".
            _allowHeaders = "X-Requested-With,If-Modified-Since,Accept,Content-Type";
            if (!string.IsNullOrEmpty(extraAllowHeaders))
            {
                _allowHeaders += "," + extraAllowHeaders;
            }
        }

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            // No correlation state is needed, so BeforeSendReply receives null.
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            // A reply without an HTTP response property gets a new one so that the headers can be
            // set.
            if (!reply.Properties.ContainsKey(HttpResponseMessageProperty.Name))
            {
                reply.Properties.Add(HttpResponseMessageProperty.Name, new HttpResponseMessageProperty());
            }
            HttpResponseMessageProperty response = (HttpResponseMessageProperty)reply.Properties[HttpResponseMessageProperty.Name];
            response.Headers["Access-Control-Allow-Methods"] = "POST,GET,OPTIONS";
            response.Headers["Access-Control-Allow-Headers"] = _allowHeaders;
            // 1728000 seconds is 20 days, the time browsers may cache the preflight result.
            response.Headers["Access-Control-Max-Age"] = "1728000";
            // Any origin is allowed.
            response.Headers["Access-Control-Allow-Origin"] = "*";
            response.Headers["Allow"] = "GET, HEAD, POST, TRACE, OPTIONS";
        }
    }

    #endregion
}
