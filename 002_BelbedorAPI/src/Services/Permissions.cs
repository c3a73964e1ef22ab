/*
 * Answers permission questions for the current user about folders, release states and objects, as
 * one shared service instance. Each Get method checks the caller's access level, reads integer
 * rights from the current user and casts them to flag enums, and wraps any exception before
 * rethrowing it. The object query looks up the object's folder and release state, then reuses the
 * combined folder-and-state query. Each Check method feeds a Get result into a Test method, which
 * passes only when every requested flag is set.
 */
using Belbedor.API.Dto;
using Belbedor.API.Server;
using Belbedor.Framework.Logging;
using System;
using System.ServiceModel;

namespace Belbedor.API.Services
{
    [APIService(Address = "Permissions", Contract = typeof(IPermissions))]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class Permissions : ServiceBase, IPermissions
    {
        private static readonly Logger _logger = LoggerManager.GetLogger(typeof(Permissions));

        public Permissions()
        {
        }

        public Permission GetPermissionsForFolder(int folderId)
        {
            ValidateMethodCall(AccessType.Planner);
            try
            {
                var rights = this.Library.CurrentUser.GetFolderRights(ref folderId);
                // A null rights result becomes 0, so the caller gets no flags instead of an
                // exception.
                return (Permission)(rights != null ? rights.FolderRights : 0);
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        public Permission GetPermissionsForReleaseState(int releaseStateId)
        {
            ValidateMethodCall(AccessType.Planner);
            try
            {
                // State rights are read from the same FolderRights member that the folder lookups
                // use.
                var rights = this.Library.CurrentUser.GetStateRights(ref releaseStateId);
                return (Permission)(rights != null ? rights.FolderRights : 0);
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        public Permission GetPermissionsForFolderAndReleaseState(int folderId, int releaseStateId)
        {
            ValidateMethodCall(AccessType.Planner);
            try
            {
                // With no release state only folder rights count. Otherwise the two are ANDed, so
                // a flag survives only if both sides grant it: folder 0b0111 and state 0b0101 give
                // 0b0101.
                if (releaseStateId == Constants.NoReleaseStateId)
                {
                    var rights = this.Library.CurrentUser.GetFolderRights(ref folderId);
                    return (Permission)(rights != null ? rights.FolderRights : 0);
                }
                else
                {
                    var folderRights = this.Library.CurrentUser.GetFolderRights(ref folderId);
                    var releaseStateRights = this.Library.CurrentUser.GetStateRights(ref releaseStateId);
                    // A missing rights result on either side gives Permission.None, not the other
                    // side's rights.
                    if (folderRights == null || releaseStateRights == null)
                    {
                        return Permission.None;
                    }

                    return (Permission)(folderRights.FolderRights & releaseStateRights.FolderRights);
                }
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        public Permission GetPermissionsForObject(int objectId)
        {
            ValidateMethodCall(AccessType.Planner);
            try
            {
                var objectCommon = this.GetServiceInstance<ObjectCommon>();
                var objectBrief = objectCommon.GetObjectBrief(objectId);
                int releaseStateId = objectBrief.ReleaseStateId;
                int folderId = objectBrief.FolderId;
                // An object whose brief carries NoReleaseStateId is judged on its folder rights
                // alone.
                return this.GetPermissionsForFolderAndReleaseState(folderId, releaseStateId);
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        public bool TestPermissions(Permission permissions, Permission testPermissions)
        {
            ValidateMethodCall(AccessType.Planner);
            // Subset test: permissions 0b0110 with test 0b0010 gives true, while test 0b0011 gives
            // 0b0010 != 0b0011, so false. An empty test set always passes.
            return (permissions & testPermissions) == testPermissions;
        }

        public bool CheckPermissionsForFolder(int folderId, Permission checkPermissions)
        {
            // Access is validated both inside the Get call and inside TestPermissions.
            return this.TestPermissions(this.GetPermissionsForFolder(folderId), checkPermissions);
        }

        public bool CheckPermissionsForFolderAndReleaseState(int folderId, int releaseStateId, Permission checkPermissions)
        {
            return this.TestPermissions(this.GetPermissionsForFolderAndReleaseState(folderId, releaseStateId), checkPermissions);
        }

        public bool CheckPermissionsForObject(int objectId, Permission checkPermissions)
        {
            return this.TestPermissions(this.GetPermissionsForObject(objectId), checkPermissions);
        }

        public ObjectCreatePermission GetObjectCreatePermissions(int folderId)
        {
            ValidateMethodCall(AccessType.Planner);
            try
            {
                // Create rights come from ObjectRights, with no null check. A null rights result
                // throws inside the try and reaches the caller wrapped.
                return (ObjectCreatePermission)this.Library.CurrentUser.GetFolderRights(ref folderId).ObjectRights;
            }
            catch (Exception ex)
            {
                throw this.WrapException(ex);
            }
        }

        public bool TestObjectCreatePermissions(ObjectCreatePermission createPermissions, ObjectCreatePermission testPermissions)
        {
            ValidateMethodCall(AccessType.Planner);
            // This is the same subset rule as TestPermissions, applied to create flags.
            return (createPermissions & testPermissions) == testPermissions;
        }

        public bool CheckObjectCreatePermissions(int folderId, ObjectCreatePermission checkPermissions)
        {
            return this.TestObjectCreatePermissions(this.GetObjectCreatePermissions(folderId), checkPermissions);
        }
    }
}
