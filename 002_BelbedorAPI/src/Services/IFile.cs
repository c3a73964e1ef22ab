/*
 * Declares the WCF contract for Dto.File objects: get, create and update by file id, plus
 * operations that move file content as byte arrays. Content can be read converted or as source,
 * and either form can be resized to a width and height. SetSourceContent writes new source bytes
 * together with a file extension. Every operation except Create, which takes no id, declares
 * IdentifierFaultDetail.
 */
using System.ServiceModel;
using Belbedor.API.Dto;
using Belbedor.API.Exceptions;

namespace Belbedor.API.Services {
  /// <summary>
  /// Namespace and Name fix the contract's XML namespace and name on the wire, and default
  /// operation actions are built from them, so changing either breaks existing clients.
  /// </summary>
  [ServiceContract(Namespace = "http://belbedor.api", Name = "File")]
  public interface IFile {

    [OperationContract()]
    [FaultContract(typeof(IdentifierFaultDetail))]
    [FaultContract(typeof(PermissionsFaultDetail))]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    Dto.File Get(int fileId);

    [OperationContract()]
    [FaultContract(typeof(ReadOnlyFaultDetail))]
    [FaultContract(typeof(ObjectCreatePermissionsFaultDetail))]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    Dto.File Create(Dto.File file);

    [OperationContract()]
    [FaultContract(typeof(IdentifierFaultDetail))]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    [FaultContract(typeof(LockFaultDetail))]
    [FaultContract(typeof(ReadOnlyFaultDetail))]
    [FaultContract(typeof(PermissionsFaultDetail))]
    void Update(Dto.File file);

    /// <summary>
    /// Each content call carries the whole file as one byte array inside a single message, so its
    /// size is bounded by the binding's message size limits.
    /// </summary>
    [OperationContract()]
    [FaultContract(typeof(PermissionsFaultDetail))]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    [FaultContract(typeof(IdentifierFaultDetail))]
    byte[] GetConvertedContent(int fileId, OutputType output);

    /// <summary>
    /// Takes the same arguments as GetConvertedContent, plus the target width and height.
    /// </summary>
    [OperationContract()]
    [FaultContract(typeof(IdentifierFaultDetail))]
    [FaultContract(typeof(PermissionsFaultDetail))]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    byte[] GetConvertedContentResized(int fileId, OutputType output, int width, int height);

    [OperationContract()]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    [FaultContract(typeof(IdentifierFaultDetail))]
    [FaultContract(typeof(PermissionsFaultDetail))]
    byte[] GetSourceContent(int fileId, OutputType output);

    [OperationContract()]
    [FaultContract(typeof(IdentifierFaultDetail))]
    [FaultContract(typeof(PermissionsFaultDetail))]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    byte[] GetSourceContentResized(int fileId, OutputType output, int width, int height);

    /// <summary>
    /// Writing content declares LockFaultDetail and ReadOnlyFaultDetail, which none of the content
    /// reads declare.
    /// </summary>
    [OperationContract()]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    [FaultContract(typeof(IdentifierFaultDetail))]
    [FaultContract(typeof(PermissionsFaultDetail))]
    [FaultContract(typeof(LockFaultDetail))]
    [FaultContract(typeof(ReadOnlyFaultDetail))]
    void SetSourceContent(int fileId, byte[] content, string fileExtension);
  }
}
