using System;
using System.Collections.Concurrent;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The registry behind Kernel: the front end registers one instance per service type at start
    /// (ServiceInitializer), and Kernel resolves it on every read.
    /// </summary>
    public static class ServiceContainer
    {
        private static readonly ConcurrentDictionary<Type, object> Services = new ConcurrentDictionary<Type, object>();

        /// <summary>
        /// Registers the instance for the type; a later registration of the same type replaces it.
        /// </summary>
        public static void Register(Type serviceType, object service)
        {
            Services[serviceType] = service;
        }

        /// <summary>
        /// Returns the instance registered for T, or null when none is.
        /// </summary>
        public static T Resolve<T>() where T : class
        {
            return Services.TryGetValue(typeof(T), out var service) ? (T)service : null;
        }
    }
}
