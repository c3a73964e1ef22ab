using Belbedor.Framework.Wcf;
using System.Runtime.Serialization;

namespace Belbedor.API.Exceptions
{
    /// <summary>
    /// Thrown by a write call to a service built in read-only mode.
    /// </summary>
    [FaultProvidingException("FaultDetail")]
    public class ReadOnlyException : APIExceptionBase
    {
        public ReadOnlyException()
            : base("The library is open in read-only mode.")
        {
            FaultDetail = new ReadOnlyFaultDetail();
        }

        public ReadOnlyFaultDetail FaultDetail { get; private set; }
    }

    [DataContract(Namespace = Constants.FaultDataNamespace)]
    public class ReadOnlyFaultDetail
    {
    }
}
