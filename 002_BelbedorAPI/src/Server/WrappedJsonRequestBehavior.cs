using System;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;

namespace Belbedor.API.Server
{
    /// <summary>
    /// Reads the wrapped JSON request of an operation with two or more body parameters in one pass,
    /// as Mono's WebHttp formatter reads each parameter from the same consumed body. Operations with
    /// none or one parameter, and every reply, stay with the formatter of the WebHttpBehavior, which
    /// must be added to the endpoint before this behavior.
    /// </summary>
    class WrappedJsonRequestBehavior : IEndpointBehavior
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            foreach (DispatchOperation dispatchOperation in endpointDispatcher.DispatchRuntime.Operations)
            {
                OperationDescription operation = endpoint.Contract.Operations.Find(dispatchOperation.Name);
                if (operation != null && operation.Messages[0].Body.Parts.Count >= 2)
                {
                    dispatchOperation.Formatter = new WrappedJsonRequestFormatter(operation, dispatchOperation.Formatter);
                }
            }
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }

    #region Internal classes

    internal class WrappedJsonRequestFormatter : IDispatchMessageFormatter
    {
        private readonly OperationDescription _operation;
        private readonly IDispatchMessageFormatter _replyFormatter;

        public WrappedJsonRequestFormatter(OperationDescription operation, IDispatchMessageFormatter replyFormatter)
        {
            _operation = operation;
            _replyFormatter = replyFormatter;
        }

        /// <summary>
        /// Reads each member of the wrapped JSON object into the parameter of its name; members of
        /// other names are skipped and missing parameters keep their default.
        /// </summary>
        public void DeserializeRequest(Message message, object[] parameters)
        {
            XmlDictionaryReader reader = message.GetReaderAtBodyContents();
            reader.ReadStartElement();
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                MessagePartDescription part = _operation.Messages[0].Body.Parts.FirstOrDefault(p => p.Name == reader.LocalName);
                if (part == null)
                {
                    reader.Skip();
                    continue;
                }
                var serializer = new DataContractJsonSerializer(part.Type, part.Name, _operation.KnownTypes);
                parameters[part.Index] = serializer.ReadObject(reader, false);
            }
        }

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            return _replyFormatter.SerializeReply(messageVersion, parameters, result);
        }
    }

    #endregion
}
