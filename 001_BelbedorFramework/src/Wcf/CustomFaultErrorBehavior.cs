using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Belbedor.Framework.Wcf
{
    /// <summary>
    /// Sends an exception marked with FaultProvidingExceptionAttribute as a typed SOAP fault,
    /// FaultException&lt;TDetail&gt;, whose detail is the named property's value.
    /// </summary>
    public class CustomFaultErrorBehavior : IEndpointBehavior
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(new CustomFaultErrorHandler());
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        /// <summary>
        /// A null detail is sent as a new TDetail; an exception without the attribute, or whose
        /// named property does not exist, gives an untyped fault with its message.
        /// </summary>
        public static FaultException CreateFaultException(Exception error)
        {
            var faultException = error as FaultException;
            if (faultException != null)
            {
                return faultException;
            }

            var attribute = (FaultProvidingExceptionAttribute)Attribute.GetCustomAttribute(error.GetType(), typeof(FaultProvidingExceptionAttribute), true);
            PropertyInfo property = attribute == null ? null : error.GetType().GetProperty(attribute.FaultDetailPropertyName);
            if (property == null)
            {
                return new FaultException(error.Message);
            }

            object detail = property.GetValue(error, null) ?? Activator.CreateInstance(property.PropertyType, true);
            Type faultType = typeof(FaultException<>).MakeGenericType(property.PropertyType);
            return (FaultException)Activator.CreateInstance(faultType, detail, new FaultReason(error.Message));
        }

        private class CustomFaultErrorHandler : IErrorHandler
        {
            public bool HandleError(Exception error)
            {
                return false;
            }

            public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
            {
                FaultException faultException = CreateFaultException(error);
                fault = Message.CreateMessage(version, faultException.CreateMessageFault(), faultException.Action);
            }
        }
    }
}
