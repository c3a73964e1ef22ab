/*
 * Declares the WCF contract for creating, reading and updating Dto.Hyperlink objects. It uses the
 * same three operations and the same fault sets per operation as the Book contract, with the
 * attributes in a different order.
 */
using System.ServiceModel;
using Belbedor.API.Dto;
using Belbedor.API.Exceptions;

namespace Belbedor.API.Services {
  /// <summary>
  /// WCF service for Hyperlink operations
  /// </summary>
  [ServiceContract(Namespace = "http://belbedor.api", Name = "Hyperlink")]
  public interface IHyperlink {

    [OperationContract()]
    [FaultContract(typeof(ReadOnlyFaultDetail))]
    [FaultContract(typeof(ObjectCreatePermissionsFaultDetail))]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    Dto.Hyperlink Create(Dto.Hyperlink hyperlink);

    [OperationContract()]
    [FaultContract(typeof(IdentifierFaultDetail))]
    [FaultContract(typeof(PermissionsFaultDetail))]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    Dto.Hyperlink Get(int objectId);

    /// <summary>
    /// The order of FaultContract attributes has no effect; each attribute only adds one fault
    /// detail type to the operation's contract.
    /// </summary>
    [OperationContract()]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    [FaultContract(typeof(ReadOnlyFaultDetail))]
    [FaultContract(typeof(IdentifierFaultDetail))]
    [FaultContract(typeof(PermissionsFaultDetail))]
    [FaultContract(typeof(LockFaultDetail))]
    void Update(Dto.Hyperlink hyperlink);

  }
}
