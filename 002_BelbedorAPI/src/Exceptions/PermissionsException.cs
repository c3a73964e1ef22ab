using System.Runtime.Serialization;
using Belbedor.API.Dto;
using Belbedor.Framework.Wcf;

namespace Belbedor.API.Exceptions
{
  /// <summary>
  /// Describes a fault that occurred when trying to access a library object with insufficient permissions.
  /// </summary>
  [FaultProvidingException("FaultDetail")]
  public class PermissionsException : APIExceptionBase
  {
    #region Constructor

    public PermissionsException()
    {
    }

    public PermissionsException(int folderId, Permission requiredPermissions)
      : this()
    {
      // FaultDetail and Data are both filled so the details reach WCF fault clients and local
      // exception handlers.
      FaultDetail = new PermissionsFaultDetail(folderId, requiredPermissions);
      Data["FolderId"] = folderId;
      Data["PermissionsRequired"] = requiredPermissions;
    }

    public PermissionsException(int folderId, int releaseStateId, Permission requiredPermissions)
      : this(folderId, requiredPermissions)
    {
      // Replaces the detail set by the chained constructor with one that also holds the release
      // state.
      FaultDetail = new PermissionsFaultDetail(folderId, releaseStateId, requiredPermissions);
      Data["ReleaseStateId"] = releaseStateId;
    }
    #endregion

    #region Public Properties

    /// <summary>
    /// Gets the folder which caused the exception.
    /// </summary>
    public int FolderId
    {
      // Throws NullReferenceException when built with the parameterless constructor, since
      // FaultDetail stays null.
      get { return FaultDetail.FolderId; }
    }

    /// <summary>
    /// Gets the release state which caused the exception.
    /// </summary>
    public int ReleaseStateId
    {
      get { return FaultDetail.ReleaseStateId; }
    }

    /// <summary>
    /// Gets the permissions required to perform the function.
    /// </summary>
    public Permission RequiredPermissions
    {
      get { return FaultDetail.RequiredPermissions; }
    }

    public PermissionsFaultDetail FaultDetail { get; private set; }

    /// <summary>
    /// Gets a message describing the current exception.
    /// </summary>
    public override string Message
    {
      get
      {
        return "Current user has insufficient permissions to perform this action.";
      }
    }

    #endregion
  }

  /// <summary>
  /// The namespace is part of the wire contract; changing it breaks clients that deserialize this
  /// fault.
  /// </summary>
  [DataContract(Namespace = Constants.FaultDataNamespace)]
  public class PermissionsFaultDetail
  {
    #region Constructors

    public PermissionsFaultDetail()
    {
      // Parameterless constructor for serialization.
    }

    public PermissionsFaultDetail(int folderId, Permission requiredPermissions)
      : this()
    {
      FolderId = folderId;
      RequiredPermissions = requiredPermissions;
    }

    public PermissionsFaultDetail(int folderId, int releaseStateId, Permission requiredPermissions)
      : this()
    {
      FolderId = folderId;
      ReleaseStateId = releaseStateId;
      RequiredPermissions = requiredPermissions;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets the folder which caused the exception.
    /// </summary>
    [DataMember]
    public int FolderId { get; private set; }

    /// <summary>
    /// Gets the release state which caused the exception.
    /// </summary>
    [DataMember]
    public int ReleaseStateId { get; private set; }

    /// <summary>
    /// Gets the permissions required to perform the function.
    /// </summary>
    [DataMember]
    public Permission RequiredPermissions { get; private set; }

    #endregion
  }
}
