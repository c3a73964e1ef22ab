/*
 * Serializable fault payload carrying the identifier that failed lookup; the identifier is set
 * only through the constructor, because its setter is private.
 */
namespace Belbedor.API.Exceptions
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;

    [DataContract(Namespace = Constants.FaultDataNamespace)]
    public class IdentifierFaultDetail
    {
        [DataMember]
        public object Identifier { get; private set; }

        public IdentifierFaultDetail()
        {
        }

        public IdentifierFaultDetail(object identifier)
            : this()
        {
            Identifier = identifier;
        }
    }
}
