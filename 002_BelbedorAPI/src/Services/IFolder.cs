/*
 * Declares the WCF contract for the folder tree. It creates, deletes, moves and renames folders
 * under a parent id, and reads folders by id, Guid, name, or parent and name. GetGuidForId and
 * GetIdForGuid convert between the int and Guid identifiers. GetChildren returns a parent's child
 * folders, and GetPathToFolder returns ids on the path to a folder. All operations except Create,
 * GetByName and IsValidFolderId declare IdentifierFaultDetail.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Belbedor.API.Dto;
using Belbedor.API.Exceptions;

namespace Belbedor.API.Services {

  /// <summary>
  /// WCF service for Folder operations
  /// </summary>
  [ServiceContract(Namespace = "http://belbedor.api", Name = "Folder")]
  public interface IFolder {

    /// <summary>
    /// Answers with a bool rather than a folder, so a missing name comes back as a result value,
    /// while a bad parent id can still arrive as IdentifierFaultDetail.
    /// </summary>
    [OperationContract()]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    [FaultContract(typeof(PermissionsFaultDetail))]
    [FaultContract(typeof(IdentifierFaultDetail))]
    bool CheckSubfolderExists(int parentFolderId, string name);

    /// <summary>
    /// Takes the same parent id and name as EnsureExists. Only Create declares
    /// OperationFaultDetail, while EnsureExists declares IdentifierFaultDetail instead.
    /// </summary>
    [OperationContract()]
    [FaultContract(typeof(PermissionsFaultDetail))]
    [FaultContract(typeof(OperationFaultDetail))]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    [FaultContract(typeof(ReadOnlyFaultDetail))]
    Dto.Folder Create(int parentFolderId, string name);

    /// <summary>
    /// Delete is the only operation in this contract that declares both OperationFaultDetail and
    /// IdentifierFaultDetail.
    /// </summary>
    [OperationContract()]
    [FaultContract(typeof(PermissionsFaultDetail))]
    [FaultContract(typeof(IdentifierFaultDetail))]
    [FaultContract(typeof(OperationFaultDetail))]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    [FaultContract(typeof(ReadOnlyFaultDetail))]
    void Delete(int folderId);

    [OperationContract()]
    [FaultContract(typeof(IdentifierFaultDetail))]
    [FaultContract(typeof(PermissionsFaultDetail))]
    [FaultContract(typeof(ReadOnlyFaultDetail))]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    Dto.Folder EnsureExists(int parentFolderId, string name);

    [OperationContract()]
    [FaultContract(typeof(IdentifierFaultDetail))]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    [FaultContract(typeof(PermissionsFaultDetail))]
    Dto.Folder GetByParentAndName(int parentFolderId, string name);

    /// <summary>
    /// Takes only a name and returns a list, so the result can hold several folders. WCF sends
    /// IList&lt;T&gt; as an array, and clients generated from the service metadata usually see an
    /// array type.
    /// </summary>
    [OperationContract()]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    [FaultContract(typeof(PermissionsFaultDetail))]
    IList<Dto.Folder> GetByName(string name);

    [OperationContract()]
    [FaultContract(typeof(PermissionsFaultDetail))]
    [FaultContract(typeof(IdentifierFaultDetail))]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    Dto.Folder Get(int folderId);

    [OperationContract()]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    [FaultContract(typeof(PermissionsFaultDetail))]
    [FaultContract(typeof(IdentifierFaultDetail))]
    Dto.Folder GetByGuid(Guid folderGuid);

    /// <summary>
    /// GetGuidForId and GetIdForGuid are inverse lookups between the int id and the Guid of one
    /// folder.
    /// </summary>
    [OperationContract()]
    [FaultContract(typeof(IdentifierFaultDetail))]
    [FaultContract(typeof(PermissionsFaultDetail))]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    Guid GetGuidForId(int folderId);

    [OperationContract()]
    [FaultContract(typeof(IdentifierFaultDetail))]
    [FaultContract(typeof(PermissionsFaultDetail))]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    int GetIdForGuid(Guid folderGuid);

    [OperationContract()]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    [FaultContract(typeof(IdentifierFaultDetail))]
    [FaultContract(typeof(PermissionsFaultDetail))]
    IList<Dto.Folder> GetChildren(int parentFolderId);

    /// <summary>
    /// Returns folder ids as a list of ints rather than Dto.Folder objects.
    /// </summary>
    [OperationContract()]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    [FaultContract(typeof(IdentifierFaultDetail))]
    [FaultContract(typeof(PermissionsFaultDetail))]
    IList<int> GetPathToFolder(int folderId);

    /// <summary>
    /// Declares only AuthenticationFaultDetail, so an id it rejects is reported through the bool
    /// result rather than as a typed fault. isRootFolderValid lets the caller decide whether the
    /// root folder counts as valid.
    /// </summary>
    [OperationContract()]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    bool IsValidFolderId(int folderId, bool isRootFolderValid);

    /// <summary>
    /// Move and Rename return the resulting Dto.Folder, whereas Delete returns nothing.
    /// </summary>
    [OperationContract()]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    [FaultContract(typeof(PermissionsFaultDetail))]
    [FaultContract(typeof(ReadOnlyFaultDetail))]
    [FaultContract(typeof(IdentifierFaultDetail))]
    Dto.Folder Move(int folderId, int parentFolderId);

    [OperationContract()]
    [FaultContract(typeof(AuthenticationFaultDetail))]
    [FaultContract(typeof(PermissionsFaultDetail))]
    [FaultContract(typeof(ReadOnlyFaultDetail))]
    [FaultContract(typeof(IdentifierFaultDetail))]
    Dto.Folder Rename(int folderId, string name);
  }
}
