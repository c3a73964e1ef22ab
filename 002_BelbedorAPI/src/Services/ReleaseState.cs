namespace Belbedor.API.Services
{
    using System;
    using System.Collections.Generic;
    using BelbeDor;
    using Belbedor.API.Dto;
    using Belbedor.API.Exceptions;
    using Belbedor.API.Server;
    using Belbedor.Framework.Logging;
    using System.ServiceModel;

    // Attribute dictating the name the service will be listed at 
    // and the interface which defines the service contract.
    [APIService(Address = "ReleaseState", Contract = typeof(IReleaseState))]

    // Single instance mode dictates there will only be one instance
    // of a service for the whole app.
    // <seealso cref="IReleaseState"/>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ReleaseState : ServiceBase, IReleaseState
    {
        private static readonly Logger _logger = LoggerManager.GetLogger(typeof(ReleaseState));
        /// <summary>
        /// Key for the per-user cache; it is used together with the service type, so each user gets
        /// a separate, security-filtered list.
        /// </summary>
        private const string AllReleaseStatesCacheKey = "ALL_RELEASE_STATES";

        #region IReleaseState

        /// <summary>
        /// Gets the release state matching a specific identifier.
        /// </summary>
        /// <param name="releaseStateId">The unique release state identifier to find.</param>
        /// <returns>Returns a populated release state; this will be a compact version.</returns>
        /// <exception cref="IdentifierException">Thrown when an invalid release state identifier is specified.</exception>
        public Belbedor.API.Dto.ReleaseState Get(int releaseStateId)
        {
            ValidateMethodCall();

            try
            {
                // Unknown or negative ids throw IdentifierException. NoReleaseStateId counts as
                // valid, so for it Find can return null instead of throwing.
                if (!IsValidReleaseStateId(releaseStateId))
                {
                    throw new IdentifierException(releaseStateId);
                }

                // GetAll is copied into a List only to get Find; the cached list itself is not
                // changed.
                List<Belbedor.API.Dto.ReleaseState> allReleaseStates = new List<Belbedor.API.Dto.ReleaseState>(GetAll());
                return allReleaseStates.Find(rs => rs.ReleaseStateId == releaseStateId);
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Gets the release state matching a specific guid.
        /// </summary>
        /// <param name="releaseStateGuid">The unique release state guid to find.</param>
        /// <returns>Returns a populated release state; this will be a compact version.</returns>
        /// <exception cref="IdentifierException">Thrown when an invalid release state guid is specified.</exception>
        public Belbedor.API.Dto.ReleaseState GetByGuid(Guid releaseStateGuid)
        {
            ValidateMethodCall();

            try
            {
                // Get wraps its own errors; WrapException here is applied to an exception that is
                // already wrapped.
                return Get(GetIdForGuid(releaseStateGuid));
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Locates the ID of a release state in the library, given its guid.
        /// </summary>
        /// <param name="releaseStateGuid">The guid of the release state to locate.</param>
        /// <returns>Returns the unique ID of the requested release state.</returns>
        /// <exception cref="IdentifierException">Thrown when an invalid release state guid is specified.</exception>
        public int GetIdForGuid(Guid releaseStateGuid)
        {
            ValidateMethodCall();

            try
            {
                List<Belbedor.API.Dto.ReleaseState> releaseStates = new List<Belbedor.API.Dto.ReleaseState>(GetAll());

                Belbedor.API.Dto.ReleaseState releaseState = releaseStates.Find(testState => testState.Guid == releaseStateGuid);
                // An unknown GUID, or one the user has no access to, throws instead of returning a
                // default id.
                if (releaseState == null)
                {
                    throw new IdentifierException(releaseStateGuid);
                }
                return releaseState.ReleaseStateId;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Locates the guid of a release state in the library, given its ID.
        /// </summary>
        /// <param name="releaseStateId">The unique ID of the release state to find.</param>
        /// <returns>Returns the guid of the requested release state.</returns>
        /// <exception cref="IdentifierException">Thrown when an invalid release state identifier is specified.</exception>
        public Guid GetGuidForId(int releaseStateId)
        {
            ValidateMethodCall();

            try
            {
                Belbedor.API.Dto.ReleaseState releaseState = Get(releaseStateId);
                // Get returns null for NoReleaseStateId, which has no guid of its own.
                return releaseState == null ? Guid.Empty : releaseState.Guid;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Gets the compact details of all of the release states to which the logged in user has access.
        /// </summary>
        /// <returns>A populated list of release state summaries.</returns>
        public IList<Belbedor.API.Dto.ReleaseState> GetAll()
        {
            ValidateMethodCall();

            try
            {
                // The cache is per user because LoadAllBySecurity filters by the logged-in user's
                // rights; a shared cache would leak states.
                List<Belbedor.API.Dto.ReleaseState> releaseStates = Cache.UserCache.GetValue<List<Belbedor.API.Dto.ReleaseState>>(AllReleaseStatesCacheKey, typeof(ReleaseState));
                if (releaseStates == null)
                {
                    ReleaseStates allReleaseStates = new ReleaseStates(Library);
                    // Only the release states this user may see are loaded, and only on a cache
                    // miss.
                    allReleaseStates.LoadAllBySecurity();
                    releaseStates = new List<Belbedor.API.Dto.ReleaseState>();
                    foreach (System.Collections.Generic.KeyValuePair<int, BelbeDor.ReleaseState> kvp in allReleaseStates)
                    {
                        releaseStates.Add(DtoFactory.CreateReleaseState(kvp.Value));
                    }
                    // The list is cached without a copy. Callers copy before searching, so they do
                    // not change the cached list.
                    Cache.UserCache.SetValue(AllReleaseStatesCacheKey, typeof(ReleaseState), releaseStates);
                    return releaseStates;
                }
                return releaseStates;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        /// <summary>
        /// Determines whether a specific release state is known to the library or not.
        /// </summary>
        /// <param name="releaseStateId">The release state to check.</param>
        /// <returns>Returns true if the release state is valid, otherwise false.</returns>
        public bool IsValidReleaseStateId(int releaseStateId)
        {
            ValidateMethodCall();

            try
            {
                // Check for no release state
                if (releaseStateId == Dto.Constants.NoReleaseStateId)
                {
                    return true;
                }

                // Negative ids are rejected without loading the list from the library.
                if (releaseStateId < 0)
                {
                    return false;
                }

                List<Belbedor.API.Dto.ReleaseState> allReleaseStates = new List<Belbedor.API.Dto.ReleaseState>(GetAll());
                return allReleaseStates.Find(rs => rs.ReleaseStateId == releaseStateId) != null;
            }
            catch (Exception ex)
            {
                throw WrapException(ex);
            }
        }

        #endregion IReleaseState
    }
}
