/*
 * WCF service contract with three read-only calls about styling: it returns the default character
 * style and the default paragraph style as ObjectBrief references, and the style sheet as a
 * string. Each call declares only an authentication fault.
 */
using System.ServiceModel;

using Belbedor.API.Dto;
using Belbedor.API.Exceptions;

namespace Belbedor.API.Services
{
    [ServiceContract(Namespace = "http://belbedor.api", Name = "Style")]
    public interface IStyle
    {
        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        ObjectBrief GetDefaultCharacterStyle();

        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        ObjectBrief GetDefaultParagraphStyle();

        [OperationContract]
        [FaultContract(typeof(AuthenticationFaultDetail))]
        string GetStyleSheet();
    }
}
