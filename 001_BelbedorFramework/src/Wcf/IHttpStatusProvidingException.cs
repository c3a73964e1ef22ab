using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;


namespace Belbedor.Framework.Wcf
{
    /// <summary>
    /// Provides a contract for exceptions thrown from WCF to specify the
    /// HTTP status code to send down to the web client.
    /// </summary>
    public interface IHttpStatusProvidingException
    {
        /// <summary>
        /// The HTTP status code to return to the web client.
        /// </summary>
        HttpStatusCode HttpStatusCode { get; }

        /// <summary>
        /// The HTTP status code description.
        /// </summary>
        string HttpStatusDescription { get; }
    }
}
