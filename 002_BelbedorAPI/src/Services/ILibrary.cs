/*
 * Declares a WCF contract with two parameterless reads returning LibraryInformation and
 * LibraryOptions; each declares only AuthenticationFaultDetail.
 */
using Belbedor.API.Dto;
using Belbedor.API.Exceptions;
using System.ServiceModel;

namespace Belbedor.API.Services {

  [ServiceContract(Namespace="http://belbedor.api", Name="Library")]
  public interface ILibrary {

    [OperationContract()]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    LibraryInformation GetInformation();

    [OperationContract()]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    LibraryOptions GetOptions();

  }
}
