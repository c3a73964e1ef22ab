/*
 * Declares the WCF contract for creating, reading and updating Dto.Book objects, addressed by int
 * object id; each operation lists the typed faults its clients may receive.
 */
using System.ServiceModel;
using Belbedor.API.Dto;
using Belbedor.API.Exceptions;

namespace Belbedor.API.Services {
  /// <summary>
  /// WCF service for Book operations
  /// </summary>
  [ServiceContract(Namespace="http://belbedor.api", Name="Book")]
  public interface IBook {

    /// <summary>
    /// Clients can catch as typed faults only the detail types listed on an operation; Create lists
    /// ObjectCreatePermissionsFaultDetail where the other two list PermissionsFaultDetail.
    /// </summary>
    [OperationContract()]
    [FaultContract(typeof(ObjectCreatePermissionsFaultDetail))]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    [FaultContract(typeof(ReadOnlyFaultDetail))]
    Dto.Book Create(Dto.Book book);

    [OperationContract()]
    [FaultContract(typeof(IdentifierFaultDetail))]
    [FaultContract(typeof(PermissionsFaultDetail))]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    Dto.Book Get(int objectId);

    /// <summary>
    /// Returns nothing, so success is the absence of a fault; it is the only operation here that
    /// adds LockFaultDetail.
    /// </summary>
    [OperationContract()]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    [FaultContract(typeof(ReadOnlyFaultDetail))]
    [FaultContract(typeof(LockFaultDetail))]
    [FaultContract(typeof(IdentifierFaultDetail))]
    [FaultContract(typeof(PermissionsFaultDetail))]
    void Update(Dto.Book book);

  }
}
