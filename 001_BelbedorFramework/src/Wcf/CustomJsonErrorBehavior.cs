/*
 * ApplyDispatchBehavior adds an error handler to the endpoint's channel dispatcher. For each
 * error, the handler reuses CustomFaultErrorBehavior.CreateFaultException to find a typed detail.
 * It then serializes a JsonFault body, marks the message body as JSON and sets the HTTP status and
 * content type. HandleError returns false, so the error is not reported as handled.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Belbedor.Framework.Wcf
{
    /// <summary>
    /// Sends an exception on a JSON endpoint as a JSON body {Type, Message, Detail}, with the HTTP
    /// status from HttpStatusProvidingExceptionAttribute or IHttpStatusProvidingException, else 500.
    /// </summary>
    public class CustomJsonErrorBehavior : IEndpointBehavior
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(new CustomJsonErrorHandler());
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        [DataContract(Name = "Fault")]
        private class JsonFault
        {
            [DataMember]
            public string Type { get; set; }

            [DataMember]
            public string Message { get; set; }

            /// <summary>
            /// Detail is declared as object, so its runtime type must be passed to the serializer
            /// as a known type before it can be written.
            /// </summary>
            [DataMember]
            public object Detail { get; set; }
        }

        private class CustomJsonErrorHandler : IErrorHandler
        {
            public bool HandleError(Exception error)
            {
                return false;
            }

            public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
            {
                FaultException faultException = CustomFaultErrorBehavior.CreateFaultException(error);
                Type faultType = faultException.GetType();
                // A typed fault is FaultException<TDetail>, whose single generic argument is the
                // detail type. An untyped FaultException gives null, and the body then has no
                // Detail.
                Type detailType = faultType.IsGenericType ? faultType.GetGenericArguments()[0] : null;
                // Type and Message come from the original exception, not the fault. An
                // InvalidOperationException, for example, is sent with Type
                // "InvalidOperationException".
                var body = new JsonFault { Type = error.GetType().Name, Message = error.Message };
                if (detailType != null)
                {
                    // The detail type is known only at run time, so Detail is read by reflection
                    // from the generic fault.
                    body.Detail = faultType.GetProperty("Detail").GetValue(faultException, null);
                }
                // Passing the detail type as a known type lets DataContractJsonSerializer write
                // the object-typed Detail member.
                var serializer = new DataContractJsonSerializer(typeof(JsonFault), detailType == null ? new Type[0] : new[] { detailType });
                fault = Message.CreateMessage(version, string.Empty, body, serializer);
                // Without this property, the web encoder would not know to write the body as JSON.
                fault.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Json));

                // The status starts at 500. The attribute, found on the exception's class or a
                // base class, takes precedence over the interface, and the interface is used only
                // when no attribute exists.
                var response = new HttpResponseMessageProperty { StatusCode = HttpStatusCode.InternalServerError };
                var statusAttribute = (HttpStatusProvidingExceptionAttribute)Attribute.GetCustomAttribute(error.GetType(), typeof(HttpStatusProvidingExceptionAttribute), true);
                var statusException = error as IHttpStatusProvidingException;
                if (statusAttribute != null)
                {
                    response.StatusCode = statusAttribute.StatusCode;
                    response.StatusDescription = statusAttribute.StatusDescription;
                }
                else if (statusException != null)
                {
                    response.StatusCode = statusException.HttpStatusCode;
                    response.StatusDescription = statusException.HttpStatusDescription;
                }
                // The header is set explicitly so clients see the JSON content type on error
                // responses.
                response.Headers[HttpResponseHeader.ContentType] = "application/json";
                fault.Properties.Add(HttpResponseMessageProperty.Name, response);
            }
        }
    }
}
