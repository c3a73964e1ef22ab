using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Xml;

using Belbedor.API.Dto;
using Belbedor.API.Exceptions;

namespace Belbedor.API.Services
{
	/// <summary>
	/// Defines the basic object operations.
	/// </summary>
	[ServiceContract(Name = "ObjectCommon", Namespace = "http://belbedor.api")]
	public interface IObjectCommon
	{
		#region Create, Delete and Update

		/// <summary>
		/// Creates a new object belonging to the specified folder.
		/// </summary>
		/// <param name="objectType">objectType</param>
		/// <param name="description">description</param>
		/// <param name="basedOnId">basedOnId</param>
		/// <param name="folderId">folderId</param>
		/// <remarks>
		///	The object is initially locked by the current user (see Lock).
		/// This method will return the object data for the new object.
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(ObjectCreatePermissionsFaultDetail))]
		[FaultContract(typeof(ReadOnlyFaultDetail))]
		ObjectBrief Create(ObjectType objectType, string description, int basedOnId, int folderId);

		/// <summary>
		/// Creates a new variant based on the specified variant.
		/// </summary>
		/// <param name="objectId">objectId</param>
		/// <remarks>
		/// The new variant will be a copy of the specified one except with a different variant ID.
		/// The object is initially locked by the current user (see Lock).
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		[FaultContract(typeof(LockFaultDetail))]
		[FaultContract(typeof(ReadOnlyFaultDetail))]
		[FaultContract(typeof(OperationFaultDetail))]
		ObjectBrief CreateVersion(int objectId);

		/// <summary>
		/// Applies a template to an object.
		/// </summary>
		/// <param name="objectId">objectId</param>
		/// <param name="basedOnId">basedOnId</param>
		/// <remarks>
		/// The template will be applied to the specified object.
		/// This method will return the object data for the new object.
		/// The CreateXXX (see ObjectType) methods will perform the same operation.
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		[FaultContract(typeof(LockFaultDetail))]
		[FaultContract(typeof(ReadOnlyFaultDetail))]
		ObjectBrief ApplyTemplate(int objectId, int basedOnId);

		/// <summary>
		/// Deletes one or multiple objects.
		/// </summary>
		/// <param name="objectId">objectId</param>
		/// <remarks>
		/// This method operates as a transaction, so that either all the specified objects are deleted or the
		/// database is left intact.
		/// A lock operation is performed on all objects before they are deleted and each one is unlocked when it has
		/// been successfully deleted.
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		[FaultContract(typeof(LockFaultDetail))]
		[FaultContract(typeof(ReadOnlyFaultDetail))]
		[FaultContract(typeof(OperationFaultDetail))]
		void Delete(int objectId);

		/// <summary>
		/// Deletes one or multiple objects.
		/// </summary>
		/// <param name="objectIds">objectIds</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		[FaultContract(typeof(LockFaultDetail))]
		[FaultContract(typeof(ReadOnlyFaultDetail))]
		[FaultContract(typeof(OperationFaultDetail))]
		void DeleteMultiple(IList<int> objectIds);

		/// <summary>
		/// Moves the object to a different folder.
		/// </summary>
		/// <param name="objectId">objectId</param>
		/// <param name="destinationFolderId">destinationFolderId</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		[FaultContract(typeof(LockFaultDetail))]
		[FaultContract(typeof(ReadOnlyFaultDetail))]
		ObjectBrief Move(int objectId, int destinationFolderId);

		/// <summary>
		/// Moves multiple objects to a different folder.
		/// </summary>
		/// <param name="objectIds">objectIds</param>
		/// <param name="destinationFolderId">destinationFolderId</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		[FaultContract(typeof(LockFaultDetail))]
		[FaultContract(typeof(ReadOnlyFaultDetail))]
		IList<ObjectBrief> MoveMultiple(IList<int> objectIds, int destinationFolderId);

		/// <summary>
		/// Changes the release state of the specified object.
		/// </summary>
		/// <param name="objectId">objectId</param>
		/// <param name="releaseStateId">releaseStateId</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		[FaultContract(typeof(LockFaultDetail))]
		[FaultContract(typeof(ReadOnlyFaultDetail))]
		void ChangeReleaseState(int objectId, int releaseStateId);

		/// <summary>
		/// Changes the release state of the specified object.
		/// </summary>
		/// <param name="objectIds">objectIds</param>
		/// <param name="releaseStateId">releaseStateId</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		[FaultContract(typeof(LockFaultDetail))]
		[FaultContract(typeof(ReadOnlyFaultDetail))]
		void ChangeReleaseStateMultiple(IList<int> objectIds, int releaseStateId);

		/// <summary>
		/// Makes a copy of the specified object.
		/// </summary>
		/// <param name="objectId">objectId</param>
		/// <remarks>
		/// This method will return the data for the new object (in its locked state).
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		[FaultContract(typeof(ReadOnlyFaultDetail))]
		ObjectBrief Duplicate(int objectId);

		/// <summary>
		/// Updates the details for the specified object.
		/// </summary>
		/// <param name="objectBrief">objectBrief</param>
		/// <remarks>
		/// This operation will update the details of the specified object, such as the ModifiedUserName and
		/// ModifiedOnDescription. The object data returned is the same as the data passed in with these three properties
		/// overridden.
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		[FaultContract(typeof(ReadOnlyFaultDetail))]
		ObjectBrief UpdateObjectBrief(ObjectBrief objectBrief);

		#endregion
		#region Querying

		/// <summary>
		/// Checks if the specified object exists.
		/// </summary>
		/// <param name="objectId">objectId</param>
		/// <remarks>
		/// This method returns whether or not the specified object still exists in the database.
		/// Deleting an object invalidates all of its IDs.
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		bool CheckExists(int objectId);

		/// <summary>
		/// Checks if the specified object exists.
		/// </summary>
		/// <param name="objectId">objectId</param>
		/// <param name="objectType">objectType</param>
		/// <remarks>
		/// This method returns whether or not the specified object still exists in the database and is of the
		/// specified type.
		/// If an object of the specified ID exists but is of a different type, this method will return false.
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		bool CheckExistsWithObjectType(int objectId, ObjectType objectType);

		/// <summary>
		/// Checks if the specified object exists.
		/// </summary>
		/// <param name="objectGuid">objectGuid</param>
		/// <remarks>
		/// This method returns whether or not the specified object still exists in the database.
		/// This method is identical to CheckExists(int) except that it takes an ObjectGUID.
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		bool CheckExistsByGuid(Guid objectGuid);

		/// <summary>
		/// Gets data for the specified object.
		/// </summary>
		/// <param name="objectId">objectId</param>
		/// <remarks>
		/// Returns an ObjectBrief for the specified object.
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		ObjectBrief GetObjectBrief(int objectId);

		/// <summary>
		/// Gets data for the specified object.
		/// </summary>
		/// <param name="objectGuid">objectGuid</param>
		/// <remarks>
		/// Returns an ObjectBrief for the specified object.
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		ObjectBrief GetObjectBriefByGuid(Guid objectGuid);

		/// <summary>
		/// Gets data for multiple objects.
		/// </summary>
		/// <param name="objectIds">objectIds</param>
		/// <remarks>
		/// Returns an IList&amp;lt;ObjectBrief&amp;gt; for the specified objects.
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		IList<ObjectBrief> GetObjectBriefs(IList<int> objectIds);

		/// <summary>
		/// Gets one or more objects contained within a folder.
		/// </summary>
		/// <param name="folderId">folderId</param>
		/// <param name="sortBy">sortBy</param>
		/// <param name="sortDirection">sortDirection</param>
		/// <remarks>
		/// Returns an IList&amp;lt;ObjectBrief&amp;gt; containing the objects found.
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		IList<ObjectBrief> GetObjectsInFolder(int folderId, ObjectListSort sortBy, SortDirection sortDirection);

		/// <summary>
		/// Gets the objects related to the specified object.
		/// </summary>
		/// <param name="objectId">objectId</param>
		/// <param name="relationship">relationship</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		IList<ObjectBrief> GetRelated(int objectId, ObjectRelationship relationship);

		/// <summary>
		/// Gets the GUID for the specified object.
		/// </summary>
		/// <param name="objectId">objectId</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		Guid GetGuidForId(int objectId);

		/// <summary>
		/// Gets the ID for the specified object.
		/// </summary>
		/// <param name="objectGuid">objectGuid</param>
		/// <remarks>
		/// This method performs the opposite of GetGuidForId.
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		int GetIdForGuid(Guid objectGuid);

		/// <summary>
		/// Gets the lock information for the specified object.
		/// </summary>
		/// <param name="objectId">objectId</param>
		/// <remarks>
		/// This method can be used to determine whether the locks are owned by the current user.
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		ObjectLockInformation GetLockInformation(int objectId);

		/// <summary>
		/// Searches for objects that match the search criteria.
		/// </summary>
		/// <param name="criteria">criteria</param>
		/// <param name="sortBy">sortBy</param>
		/// <param name="sortDirection">sortDirection</param>
		/// <remarks>
		///	This method follows BelbeDor's standard search behavior in that all search criteria are AND-ed. If you
		///	need to OR your criteria, run two separate searches.
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(ValidationFaultDetail))]
		IList<ObjectBrief> Search(IList<ObjectSearchCriteria> criteria, ObjectListSort sortBy,
			SortDirection sortDirection);

		/// <summary>
		/// Gets the templates available for the specified object type.
		/// </summary>
		/// <param name="objectType">objectType</param>
		/// <param name="isTemplate">Determines whether to return all templates or just those marked as Objects.IsTemplate.</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		IList<ObjectBrief> GetTemplates(ObjectType objectType, bool isTemplate);

		/// <summary>
		/// Gets the templates available to the specified object.
		/// </summary>
		/// <param name="objectId">objectId</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		IList<ObjectBrief> GetTemplatesForObject(int objectId);

		#endregion
		#region Locking

		/// <summary>
		/// Locks the specified object.
		/// </summary>
		/// <param name="objectId">objectId</param>
		/// <remarks>
		/// This operation will attempt to lock the specified object. If the object cannot be locked because it
		/// has already been locked by somebody else then a lock fault will be returned.
		/// Note that this operation requires read permissions for the target object, not write.
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		[FaultContract(typeof(LockFaultDetail))]
		[FaultContract(typeof(ReadOnlyFaultDetail))]
		void Lock(int objectId);

		/// <summary>
		/// Renews all the currently held locks.
		/// </summary>
		/// <remarks>
		/// This will prevent the specified objects from automatically unlocking when the lock timeout period
		/// has passed.
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(ReadOnlyFaultDetail))]
		void RenewLocks();

		/// <summary>
		/// Unlocks the specified object.
		/// </summary>
		/// <param name="objectId">objectId</param>
		/// <remarks>
		/// This method unlocks the specified object. This method can be called without the caller owning a lock
		/// on the object, so it can be used to unlock objects that were accidentally left locked.
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		[FaultContract(typeof(ReadOnlyFaultDetail))]
		void Unlock(int objectId);

		#endregion

		/// <summary>
		/// Gets the history for the specified object.
		/// </summary>
		/// <param name="objectId">objectId</param>
		/// <param name="inDatabaseOnly">inDatabaseOnly</param>
		/// <remarks>
		/// Returns an IList&amp;lt;ObjectHistoryItem&amp;gt; containing all the history items for the specified object.
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		IList<ObjectHistoryItem> GetHistory(int objectId, bool inDatabaseOnly);

		/// <summary>
		/// Replaces the specified object.
		/// </summary>
		/// <param name="objectIdToReplace">objectIdToReplace</param>
		/// <param name="objectIdToReplaceWith">objectIdToReplaceWith</param>
		/// <remarks>
		/// This converts all instances of objectIdToReplace to instances of objectIdToReplaceWith. The ID that was
		/// being replaced is then deleted.
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		[FaultContract(typeof(ReadOnlyFaultDetail))]
		void Replace(int objectIdToReplace, int objectIdToReplaceWith);

		/// <summary>
		/// Sets the active version for the given variant.
		/// </summary>
		/// <param name="objectId">objectId</param>
		/// <remarks>
		/// This method makes the specified variant the current one for its variant group. The active variant
		/// will be the one retrieved whenever an indirect reference to a variant group exists.
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		[FaultContract(typeof(LockFaultDetail))]
		[FaultContract(typeof(ReadOnlyFaultDetail))]
		[FaultContract(typeof(OperationFaultDetail))]
		ObjectBrief SetActiveVersion(int objectId);

		/// <summary>
		/// Checks whether an object is a variant parent
		/// </summary>
		/// <param name="objectId">objectId</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		bool IsVariantParent(int objectId);

		#region XML 

		/// <summary>
		/// Save the XML.
		/// </summary>
		/// <param name="xml">xml</param>
		/// <param name="createFolders">createFolders</param>
		/// <param name="createVariables">createVariables</param>
		/// <remarks>
		/// Update an existing object using the XML that was provided.
		/// </remarks>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		[FaultContract(typeof(ReadOnlyFaultDetail))]
		void SaveXml(string xml, bool createFolders, bool createVariables);

		/// <summary>
		/// Gets the XML.
		/// </summary>
		/// <param name="objectId">objectId</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		string GetXml(int objectId);

		/// <summary>
		/// Gets the XML as document.
		/// </summary>
		/// <param name="objectId">objectId</param>
		XmlDocument GetXmlAsDocument(int objectId);

		/// <summary>
		/// Gets the XML from history.
		/// </summary>
		/// <param name="objectId">objectId</param>
		/// <param name="modifiedId">modifiedId</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(PermissionsFaultDetail))]
		string GetXmlFromHistory(int objectId, int modifiedId);

		#endregion
	}

	/// <summary>
	/// Permissions interface.
	/// </summary>
	[ServiceContract(Name = "Permissions", Namespace = "http://belbedor.api")]
	public interface IPermissions
	{
		/// <summary>
		/// Gets the permissions for the specified object.
		/// </summary>
		/// <param name="objectId">objectId</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		Permission GetPermissionsForObject(int objectId);

		/// <summary>
		/// Gets the permissions for the specified folder.
		/// </summary>
		/// <param name="folderId">folderId</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		Permission GetPermissionsForFolder(int folderId);

		/// <summary>
		/// Gets the permissions for the specified release state.
		/// </summary>
		/// <param name="releaseStateId">releaseStateId</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		Permission GetPermissionsForReleaseState(int releaseStateId);

		/// <summary>
		/// Gets the permissions for the specified folder and release state.
		/// </summary>
		/// <param name="folderId">folderId</param>
		/// <param name="releaseStateId">releaseStateId</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		Permission GetPermissionsForFolderAndReleaseState(int folderId, int releaseStateId);

		/// <summary>
		/// Checks the permissions.
		/// </summary>
		/// <param name="objectId">objectId</param>
		/// <param name="checkPermissions">checkPermissions</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		bool CheckPermissionsForObject(int objectId, Permission checkPermissions);

		/// <summary>
		/// Checks the permissions.
		/// </summary>
		/// <param name="folderId">folderId</param>
		/// <param name="checkPermissions">checkPermissions</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		bool CheckPermissionsForFolder(int folderId, Permission checkPermissions);

		/// <summary>
		/// Checks the permissions.
		/// </summary>
		/// <param name="folderId">folderId</param>
		/// <param name="releaseStateId">releaseStateId</param>
		/// <param name="checkPermissions">checkPermissions</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		bool CheckPermissionsForFolderAndReleaseState(int folderId, int releaseStateId, Permission checkPermissions);

		/// <summary>
		/// Gets the object create permissions.
		/// </summary>
		/// <param name="folderId">folderId</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		ObjectCreatePermission GetObjectCreatePermissions(int folderId);

		/// <summary>
		/// Checks the object create permissions.
		/// </summary>
		/// <param name="folderId">folderId</param>
		/// <param name="checkPermissions">checkPermissions</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		bool CheckObjectCreatePermissions(int folderId, ObjectCreatePermission checkPermissions);

		/// <summary>
		/// Tests the permissions.
		/// </summary>
		/// <param name="permission">permission</param>
		/// <param name="testPermissions">testPermissions</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		bool TestPermissions(Permission permission, Permission testPermissions);

		/// <summary>
		/// Tests the object create permissions.
		/// </summary>
		/// <param name="createPermissions">createPermissions</param>
		/// <param name="testPermissions">testPermissions</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		bool TestObjectCreatePermissions(ObjectCreatePermission createPermissions, ObjectCreatePermission testPermissions);
	}

	/// <summary>
	/// Publishing interface.
	/// </summary>
	[ServiceContract(Name = "Publishing", Namespace = "http://belbedor.api")]
	public interface IPublishing
	{
		/// <summary>
		/// Gets the profiles for the specified book.
		/// </summary>
		/// <param name="bookId">bookId</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		IList<ObjectBrief> GetProfilesForBook(int bookId);

		/// <summary>
		/// Gets the publishing server URL.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		string GetPublishingServerUrl();

		/// <summary>
		/// Gets the publishing server path.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		string GetPublishingServerPath();

		/// <summary>
		/// Determines whether variable assignment is required.
		/// </summary>
		/// <param name="bookId">bookId</param>
		/// <param name="profileIds">profileIds</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		bool IsVariableAssignmentRequired(int bookId, IList<int> profileIds);

		/// <summary>
		/// Checks the publishing server configured.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		bool CheckPublishingServerConfigured();

		/// <summary>
		/// Creates the publishing server job.
		/// </summary>
		/// <param name="bookId">bookId</param>
		/// <param name="profileId">profileId</param>
		/// <param name="priority">priority</param>
		/// <param name="variableAssignments">variableAssignments</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(ReadOnlyFaultDetail))]
		PublishingJob CreatePublishingServerJob(int bookId, int profileId, PublishPriority priority, IList<VariableAssignment> variableAssignments);

		/// <summary>
		/// Gets the job.
		/// </summary>
		/// <param name="jobId">jobId</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		PublishingJob GetJob(int jobId);

		/// <summary>
		/// Cancels the job.
		/// </summary>
		/// <param name="jobId">jobId</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		[FaultContract(typeof(ReadOnlyFaultDetail))]
		void CancelJob(int jobId);

		/// <summary>
		/// Searches the jobs.
		/// </summary>
		/// <param name="fromDate">fromDate</param>
		/// <param name="toDate">toDate</param>
		/// <param name="userSearchOption">userSearchOption</param>
		/// <param name="bookId">bookId</param>
		/// <param name="jobId">jobId</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		IList<PublishingJob> SearchJobs(DateTime fromDate, DateTime toDate, PublishJobUserSearchOption userSearchOption, int bookId, int jobId);
	}

	/// <summary>
	/// ReleaseState interface.
	/// </summary>
	[ServiceContract(Name = "ReleaseState", Namespace = "http://belbedor.api")]
	public interface IReleaseState
	{
		/// <summary>
		/// Gets all.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		IList<Dto.ReleaseState> GetAll();

		/// <summary>
		/// Gets the specified release state id.
		/// </summary>
		/// <param name="releaseStateId">releaseStateId</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		Dto.ReleaseState Get(int releaseStateId);

		/// <summary>
		/// Gets the by GUID.
		/// </summary>
		/// <param name="releaseStateGuid">releaseStateGuid</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		Dto.ReleaseState GetByGuid(Guid releaseStateGuid);

		/// <summary>
		/// Gets the GUID for id.
		/// </summary>
		/// <param name="releaseStateId">releaseStateId</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		Guid GetGuidForId(int releaseStateId);

		/// <summary>
		/// Gets the id for GUID.
		/// </summary>
		/// <param name="releaseStateGuid">releaseStateGuid</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		[FaultContract(typeof(IdentifierFaultDetail))]
		int GetIdForGuid(Guid releaseStateGuid);

		/// <summary>
		/// Determines whether [is valid release state id] [the specified release state id].
		/// </summary>
		/// <param name="releaseStateId">releaseStateId</param>
		[OperationContract]
		[FaultContract(typeof(AuthenticationFaultDetail))]
		bool IsValidReleaseStateId(int releaseStateId);
	}
}
