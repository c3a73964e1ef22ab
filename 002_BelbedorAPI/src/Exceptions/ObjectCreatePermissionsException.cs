/*
 * Exception for a user who lacks create permissions in a folder. The folder ID and required
 * permissions are stored in a data-contract fault detail, which the attribute names by property,
 * and are also copied into Data.
 */
using Belbedor.API.Dto;
using Belbedor.Framework.Wcf;
using System.Runtime.Serialization;

namespace Belbedor.API.Exceptions
{
	[FaultProvidingException("FaultDetail")]
	public class ObjectCreatePermissionsException : APIExceptionBase
	{
		/// <summary>
		/// Only this constructor exists, so FaultDetail is always set and the two getters below can
		/// read through it.
		/// </summary>
		public ObjectCreatePermissionsException(int folderId,
												ObjectCreatePermission requiredPermissions)
		{
			FaultDetail = new ObjectCreatePermissionsFaultDetail(folderId, requiredPermissions);

			Data["FolderId"] = folderId;
			Data["RequiredPermissions"] = requiredPermissions;
		}

		public int FolderId
		{
			get { return FaultDetail.FolderId; }
		}

		public ObjectCreatePermission RequiredPermissions
		{
			get { return FaultDetail.RequiredPermissions; }
		}

		public ObjectCreatePermissionsFaultDetail FaultDetail { get; private set; }

		/// <summary>
		/// The message is fixed text, and the folder and permissions are reachable only through
		/// FaultDetail or Data.
		/// </summary>
		public override string Message
		{
			get
			{
				return "Current user has insufficient object create permissions to perform this action.";
			}
		}
	}

	/// <summary>
	/// DataContractSerializer reads and writes DataMember properties even when their setters are
	/// private.
	/// </summary>
	[DataContract(Namespace = Dto.Constants.FaultDataNamespace)]
	public class ObjectCreatePermissionsFaultDetail
	{
		[DataMember]
		public int FolderId { get; private set; }
		[DataMember]
		public ObjectCreatePermission RequiredPermissions { get; private set; }
		
		public ObjectCreatePermissionsFaultDetail()
		{
		}

		public ObjectCreatePermissionsFaultDetail(int folderId,	ObjectCreatePermission requiredPermissions)
			: this()
		{
			FolderId = folderId;
			RequiredPermissions = requiredPermissions;
		}
	}
}
