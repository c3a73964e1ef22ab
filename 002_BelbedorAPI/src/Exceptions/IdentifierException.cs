/*
 * Exception for an identifier that is out of range or unknown. It keeps the identifier both in a
 * fault detail object, whose property the FaultProvidingException attribute names, and in the
 * exception's Data.
 */
namespace Belbedor.API.Exceptions
{
    using System.Diagnostics.CodeAnalysis;
    using System.ServiceModel;
    using Belbedor.Framework.Wcf;

    [FaultProvidingException("FaultDetail")]
    public class IdentifierException : APIExceptionBase
    {
        public IdentifierException(object identifier)
        {
            FaultDetail = new IdentifierFaultDetail(identifier);
            Data["Identifier"] = identifier;
        }

        public override string Message
        {
            get { return "Identifier is out of range, or doesn't exist in the library."; }
        }

        /// <summary>
        /// Read from FaultDetail, so this value always matches what the fault carries.
        /// </summary>
        public object Identifier
        {
            get { return FaultDetail.Identifier; }
        }

        public IdentifierFaultDetail FaultDetail { get; private set; }
    }
}
