using System.Collections.Generic;

namespace Backpack
{
    /// <summary>
    /// Finds the services that the injectors have registered. Registries are searched from the
    /// most recently added one down, so a scene's injector can stand in front of the application's
    /// one; a registry leaves when its injector is destroyed.
    /// </summary>
    public static class Locator
    {
        private static readonly List<ServiceRegistry> registries_ = new List<ServiceRegistry>();

        /// <summary>
        /// Returns the service registered for T, which may be a registered null; default(T) when
        /// no live registry has T.
        /// </summary>
        public static T Resolve<T>()
        {
            for (int i = registries_.Count - 1; i >= 0; --i)
            {
                object service;
                if (registries_[i].TryGet(typeof(T), out service))
                {
                    return (T)service;
                }
            }

            return default(T);
        }

        public static void AddRegistry(ServiceRegistry registry)
        {
            if (!registries_.Contains(registry))
            {
                registries_.Add(registry);
            }
        }

        public static void RemoveRegistry(ServiceRegistry registry)
        {
            registries_.Remove(registry);
        }
    }
}
