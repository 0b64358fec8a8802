using System;
using System.Collections.Generic;

namespace Backpack
{
    /// <summary>
    /// The services one injector hands to the Locator, by the type they are added as. Adding the
    /// same type again replaces the earlier service; null is kept as a registered null.
    /// </summary>
    public sealed class ServiceRegistry
    {
        private readonly Dictionary<Type, object> services_ = new Dictionary<Type, object>();

        public void Add<T>(T service)
        {
            services_[typeof(T)] = service;
        }

        public bool TryGet(Type type, out object service)
        {
            return services_.TryGetValue(type, out service);
        }
    }
}
