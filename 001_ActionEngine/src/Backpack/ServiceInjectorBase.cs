using UnityEngine;

namespace Backpack
{
    /// <summary>
    /// Fills a registry in Awake and hands it to the Locator, so that the services are there
    /// before the Start of any object and before the Awake of objects made after the injector.
    /// The services leave the Locator when the injector is destroyed, e.g. with its scene.
    /// </summary>
    public abstract class ServiceInjectorBase : MonoBehaviour
    {
        private ServiceRegistry registry_;

        public abstract void InjectServices(ServiceRegistry registry);

        protected virtual void Awake()
        {
            registry_ = new ServiceRegistry();
            InjectServices(registry_);
            Locator.AddRegistry(registry_);
        }

        protected virtual void OnDestroy()
        {
            if (registry_ != null)
            {
                Locator.RemoveRegistry(registry_);
                registry_ = null;
            }
        }
    }
}
