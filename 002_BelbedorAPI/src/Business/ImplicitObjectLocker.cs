using System;
using System.Collections.Generic;
using Belbedor.API.Exceptions;
using Belbedor.API.Services;

namespace Belbedor.API.Business
{
    /// <summary>
    /// Temporary locks objects so that an operation can be performed on them. When the locker leaves the scope it
    /// automatically unlocks objects if it was responsible for locking them in the first place.
    /// </summary>
    internal class ImplicitObjectLocker : IDisposable
    {
        #region Private members

        private ServiceBase _service;
        private ObjectCommon _objectCommonService;
        private List<int> _objectIdsLockedImplicitly;

        #endregion

        #region Constructors

        public ImplicitObjectLocker(ServiceBase service, int objectId)
            : this(service, new List<int>(new int[] { objectId }))
        {
        }

        public ImplicitObjectLocker(ServiceBase service, IEnumerable<int> objectIds)
        {
            _service = service;
            // Lock and Unlock go through the ObjectCommon service, so they follow that service's
            // own checks.
            _objectCommonService = service.GetServiceInstance<ObjectCommon>();
            _objectIdsLockedImplicitly = new List<int>();

            var collection = new Microsoft.VisualBasic.Collection();
            var errors = new Microsoft.VisualBasic.Collection();

            // The VB Collection is keyed by the identifier text, and Add throws on a duplicate
            // key, so duplicates are filtered out before adding.
            foreach (int objectId in objectIds)
            {
                string key = objectId.ToString();

                // Ignore duplicates
                if (!collection.Contains(key))
                {
                    collection.Add(objectId, key);
                }
            }

            // Every object is checked for existence before any lock is taken, so a bad identifier
            // fails without leaving partial locks.
            bool allObjectsExist = _service.Library.ObjectsExists(ref collection, ref errors);
            if (!allObjectsExist)
            {
                // At least one object did not exist.
                throw new IdentifierException(errors[1]);
            }

            try
            {
                foreach (int objectId in objectIds)
                {
                    // Objects already locked by this session are left alone and are not unlocked on
                    // Dispose, so a lock held by the caller survives this scope.
                    if (!_service.Library.Locking.IsObjectLockedByCurrentSession(objectId))
                    {
                        _objectCommonService.Lock(objectId);
                        // Recorded only after Lock succeeds; if a later Lock throws, the locks
                        // already taken are released before the constructor fails.
                        _objectIdsLockedImplicitly.Add(objectId);
                    }   
                }
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Releases only the locks this locker took itself.
            foreach (int objectId in _objectIdsLockedImplicitly)
            {
                _objectCommonService.Unlock(objectId);
            }
        }

        #endregion
    }
}
