/*
 * Creates one service instance per type and caches it. Each instance is wired with the shared
 * authentication, cache and read-only flag, plus a reference back to this factory. The generic and
 * Type-based lookups share one dictionary and one lock, so both return the same object for the
 * same type.
 */
using Belbedor.API.Caching;
using Belbedor.API.Security;
using System;
using System.Collections.Generic;

namespace Belbedor.API.Services
{
	internal class ServiceFactory
	{
		public ServiceFactory(Security.IAuthentication authentication, Cache cache, bool isReadOnlyMode)
		{
			_authentication = authentication;
			_cache = cache;
			_isReadOnlyMode = isReadOnlyMode;
		}

		public TService GetServiceInstance<TService>() where TService : ServiceBase, new()
		{
			//NOTE: Services must be a singleton! Watch out for instance state.
			Type type = typeof(TService);
			// The check and the insert are locked, so concurrent first calls share one instance.
			lock (_serviceInstanceCache)
			{
				if (_serviceInstanceCache.ContainsKey(type) == false)
				{
					TService instance = new TService();
					instance.Authentication = _authentication;
					instance.Cache = _cache;
					instance.IsReadOnlyMode = _isReadOnlyMode;
					// The back-reference lets a service obtain other services through this same
					// cache.
					instance.ServiceFactory = this;
					_serviceInstanceCache[type] = instance;
				}
				// The cast holds because whichever overload created the entry stored an instance
				// of exactly this type under this key.
				return (TService) _serviceInstanceCache[type];
			}
		}

		public ServiceBase GetServiceInstance(Type serviceType)
		{
			//NOTE: Services must be a singleton! Watch out for instance state.
			lock (_serviceInstanceCache)
			{
				if (_serviceInstanceCache.ContainsKey(serviceType) == false)
				{
					// The type needs a public parameterless constructor. A type that is not a
					// ServiceBase gives null from the as cast and is rejected before anything is
					// cached.
					var instance = Activator.CreateInstance(serviceType) as ServiceBase;
					if (instance == null)
						throw new ArgumentException("Supplied service type must inherit from ServiceBase.", "serviceType");
					instance.Authentication = _authentication;
					instance.Cache = _cache;
					instance.IsReadOnlyMode = _isReadOnlyMode;
					instance.ServiceFactory = this;
					_serviceInstanceCache[serviceType] = instance;
				}
				return _serviceInstanceCache[serviceType];
			}
		}

		private Security.IAuthentication _authentication;
		private Cache _cache;
		private bool _isReadOnlyMode;
		/// <summary>
		/// Keyed by concrete service type. It is also the lock object for both lookups.
		/// </summary>
		private Dictionary<Type, ServiceBase> _serviceInstanceCache = new Dictionary<Type, ServiceBase>();
	}
}
