using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;

namespace Belbedor.Framework.Wcf
{
    /// <summary>
    /// Provides a contract for exceptions thrown from WCF to specify the
    /// FaultDetail (T) to send down to the web client.
    /// </summary>
    /// <typeparam name="T">The fault detail class supplied to (e.g) FaultException</typeparam>
    public interface IFaultProvidingException<T> : IFaultProvidingException where T : new()
    {
        /// <summary>
        /// Provides a structured object to provide fault details to a client
        /// in a SOAP fault.
        /// </summary>
        T FaultDetail { get; }
    }

    /// <summary>
    /// Untyped base of IFaultProvidingException&lt;T&gt;.
    /// </summary>
    public interface IFaultProvidingException
    {
    }
}
