using System;
using Belbedor.API.Caching;
using Belbedor.API.Exceptions;
using Belbedor.API.Security;
using Belbedor.Framework.Logging;
using BelbeDor;
using System.ServiceModel;

namespace Belbedor.API.Services
{
    #region ServiceBase

    /// <summary>
    /// Base class for API services.  Contains all common internal properties and methods.
    /// Should only be inherited by the API service implementation classes and never by activation classes.
    /// </summary>
    public abstract class ServiceBase
    {
        #region Constants

        #region Enums

        /// <summary>
        /// ValidateMethodCall reacts only to membership in WriteAccessTypes. Read, None, ReadOnly,
        /// AnyRead, Planner and Secure all pass with just the login check.
        /// </summary>
        protected internal enum AccessType : short
        {
            Read,
            Write,
            None,
            ReadOnly,
            AnyRead,
            Planner,
            Secure,
            AnyWrite,
            ReadWrite,
            WriteTransactional,
            Create,
            User
        }

        /// <summary>
        /// The access types that change the library, refused in read-only mode.
        /// </summary>
        private static readonly AccessType[] WriteAccessTypes = { AccessType.Write, AccessType.AnyWrite, AccessType.ReadWrite, AccessType.WriteTransactional, AccessType.Create, AccessType.User };

        /// <summary>
        /// Review changes are logged-in writes, with or without SaaS mode; only their licensing
        /// differs by mode.
        /// </summary>
        protected internal const AccessType VALIDATE_SAASMODE_ONLY = AccessType.Write;

        /// <summary>
        /// Administrator passes when the user is Admin or has any Supervisor value other than
        /// InheritBoolean.False.
        /// </summary>
        protected internal enum UserType : short
        {
            User,
            Administrator
        }

        #endregion
        #endregion

        #region Attributes

        private static readonly Logger _logger = LoggerManager.GetLogger(typeof(ServiceBase));

        #endregion

        #region Constructors

        protected ServiceBase()
        {
        }

        #endregion

        #region Properties
        
        /// <summary>
        /// Authentication and Cache must be set before any validated call. ServiceFactory is not
        /// checked there, yet the Ensure methods and GetServiceInstance need it.
        /// </summary>
        internal Security.IAuthentication Authentication { get; set; }

        /// <summary>
        /// Determines whether the current service instance allows just read-only access to library Data.  
        /// Write access methods like Send, Add or Delete will throw an exception if called while this is set.
        /// </summary>
        public bool IsReadOnlyMode { get; set; }

        /// <summary>
        /// Resolved from Authentication on every access, so it follows whichever library the
        /// current credentials give.
        /// </summary>
        protected internal BelbeDor.Library Library { get { return Authentication.GetLibrary(); } }

        protected UserCredentials UserCredentials { get { return Authentication.GetUserCredentials(); } }

        internal Cache Cache { get; set; }

        internal ServiceFactory ServiceFactory { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Defaults to Read access for an ordinary user.
        /// </summary>
        protected internal void ValidateMethodCall()
        {
            ValidateMethodCall(AccessType.Read);
        }

        protected internal void ValidateMethodCall(AccessType accessType)
        {
            ValidateMethodCall(accessType, UserType.User);
        }

        protected internal void ValidateMethodCall(AccessType accessType, UserType userType)
        {
            // This check runs first so a missing Authentication gives a clear
            // InvalidOperationException. The administrator check reads Library.CurrentUser, so it
            // comes after login is confirmed.
            ValidateInstanceCreated();

            if (!Authentication.IsLoggedIn())
            {
                throw new AuthenticationException();
            }

            if (userType == UserType.Administrator && !Library.CurrentUser.Admin && Library.CurrentUser.Supervisor == BelbeDor.GlobalConstants.InheritBoolean.False)
            {
                throw new AuthenticationException();
            }

            // Read-only mode refuses only the write access types. Read calls still pass.
            if (Array.IndexOf(WriteAccessTypes, accessType) >= 0)
            {
                if (IsReadOnlyMode)
                {
                    throw new ReadOnlyException();
                }
            }
        }

        protected internal void ValidateInstanceCreated()
        {
            if (Authentication == null)
                throw new InvalidOperationException("The Authentication property must be set for this instance.  Try using ApplicationContext.GetServiceInstance().");

            if (Cache == null)
                throw new InvalidOperationException("The Cache property must be set for this instance.  Try using ApplicationContext.GetServiceInstance().");
        }

        /// <summary>
        /// Wrap any unhandled exception (that's not an APIExceptionBase subclass) in an <see cref="UnexpectedException"/>
        /// </summary>
        /// <remarks>Original exception will be stored in an inner exception.  To stop
        /// exposing unhandled exceptions, we need to wrap them in our own UnexpectedException.</remarks>
        /// <param name="ex">Any unhandled exception that was thrown while executing a service method.</param>
        /// <returns>A Unexpected exception that wraps the inner exception that was thrown.
        /// Any exceptions derived from APIExceptionBase will be returned unchanged.</returns>
        protected internal Exception WrapException(Exception ex)
        {
            // API exceptions go back unchanged and unlogged. Everything else is logged once here
            // and wrapped, keeping the original as the inner exception.
            if (ex is APIExceptionBase)
                return ex;

            _logger.Error("Unexpected error in service method.", ex);

            return new UnexpectedException(ex);
        }

        protected internal void EnsureObjectCreatePermissions(Dto.BaseObject baseObject)
        {
            EnsureObjectCreatePermissions(baseObject.ObjectType, baseObject.FolderId, baseObject.IsTemplate);
        }

        /// <summary>
        /// The object type and template flag select which create permission is required in the
        /// folder. A refusal names both the folder and the permission.
        /// </summary>
        protected internal void EnsureObjectCreatePermissions(Dto.ObjectType objectType, int folderId, bool isTemplate)
        {
            Dto.ObjectCreatePermission permission = Business.PermissionsHelper.GetCreatePermissionsForTypeAndIsTemplate(objectType, isTemplate);

            if (!(GetServiceInstance<Permissions>().CheckObjectCreatePermissions(folderId, permission)))
                throw new ObjectCreatePermissionsException(folderId, permission);
        }

        protected internal void EnsurePermissions(int folderId, Dto.Permission permissions)
        {
            if (!GetServiceInstance<Permissions>().CheckPermissionsForFolder(folderId, permissions))
                throw new PermissionsException(folderId, permissions);
        }

        protected internal void EnsurePermissions(int folderId, int releaseStateId, Dto.Permission permissions)
        {
            if (!GetServiceInstance<Permissions>().CheckPermissionsForFolderAndReleaseState(folderId, releaseStateId, permissions))
                throw new PermissionsException(folderId, releaseStateId, permissions);
        }

        /// <summary>
        /// Unlike the folder overloads, this refusal carries no folder or permission detail.
        /// </summary>
        protected internal void EnsurePermissionsForObject(int objectId, Dto.Permission permissions)
        {
            if (!GetServiceInstance<Permissions>().CheckPermissionsForObject(objectId, permissions))
                throw new PermissionsException();
        }

        /// <summary>
        /// The sibling service comes from the shared factory, so it gets the same dependencies.
        /// Requires ServiceFactory to be set.
        /// </summary>
        public TService GetServiceInstance<TService>() where TService : ServiceBase, new()
        {
            return ServiceFactory.GetServiceInstance<TService>();
        }

        #endregion
    }

    #endregion
}
