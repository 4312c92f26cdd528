/*
 * Maps each service type to one lazily built instance of its registered implementation.
 * RegisterSingleton must run before Resolve for that type, otherwise Resolve throws. Registering
 * the same type again replaces the entry, so callers that already resolved it keep the old
 * instance.
 */
namespace STUIMvvmCommon.Service
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Registry of the services: one instance per service, made on first use.
    /// </summary>
    public static class ServiceLocator
    {
        private static readonly Dictionary<Type, Lazy<object>> Services = new Dictionary<Type, Lazy<object>>();

        public static void RegisterSingleton<TService, TImplementation>()
            where TImplementation : TService, new()
        {
            lock (Services)
            {
                Services[typeof(TService)] = new Lazy<object>(() => new TImplementation());
            }
        }

        public static TService Resolve<TService>()
        {
            Lazy<object> service;
            lock (Services)
            {
                if (!Services.TryGetValue(typeof(TService), out service))
                {
                    throw new InvalidOperationException("No service registered for " + typeof(TService).FullName);
                }
            }

            // Value is read outside the lock. Lazy's default mode runs the factory once, even when
            // several first calls happen at the same time.
            return (TService)service.Value;
        }
    }
}
