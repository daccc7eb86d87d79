// Stands in for Microsoft.Practices.ServiceLocation 1.x (Common Service Locator); written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Practices.ServiceLocation
{
    /// <summary>Resolves instances from whatever container sits behind it.</summary>
    public interface IServiceLocator : IServiceProvider
    {
        /// <summary>
        /// The library's interface also declares GetInstance(Type), GetInstance(Type, string) and
        /// GetAllInstances(Type); this one has only the generic lookups, plus GetService from
        /// IServiceProvider.
        /// </summary>
        TService GetInstance<TService>();
        TService GetInstance<TService>(string key);
        IEnumerable<TService> GetAllInstances<TService>();
    }

    public delegate IServiceLocator ServiceLocatorProvider();

    /// <summary>The process-wide locator, set once by the bootstrapper.</summary>
    public static class ServiceLocator
    {
        private static ServiceLocatorProvider _provider;

        public static IServiceLocator Current
        {
            get
            {
                if (_provider == null)
                {
                    throw new InvalidOperationException("ServiceLocationProvider must be set.");
                }
                return _provider();
            }
        }

        public static bool IsLocationProviderSet
        {
            get { return _provider != null; }
        }

        public static void SetLocatorProvider(ServiceLocatorProvider newProvider)
        {
            _provider = newProvider;
        }
    }

    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message) { }
        public ActivationException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Routes every overload to two lookups, and wraps container failures in ActivationException.
    /// </summary>
    public abstract class ServiceLocatorImplBase : IServiceLocator
    {
        protected abstract object DoGetInstance(Type serviceType, string key);

        protected abstract IEnumerable<object> DoGetAllInstances(Type serviceType);

        public virtual object GetService(Type serviceType)
        {
            return GetInstance(serviceType, null);
        }

        public virtual object GetInstance(Type serviceType, string key)
        {
            try
            {
                return DoGetInstance(serviceType, key);
            }
            catch (Exception ex)
            {
                throw new ActivationException(string.Format("Activation error occurred while trying to get instance of type {0}, key \"{1}\"", serviceType.Name, key), ex);
            }
        }

        public virtual IEnumerable<object> GetAllInstances(Type serviceType)
        {
            try
            {
                // ToList runs the container's enumeration here, so its failures come out as
                // ActivationException; the library returns the sequence unenumerated.
                return DoGetAllInstances(serviceType).ToList();
            }
            catch (Exception ex)
            {
                throw new ActivationException(string.Format("Activation error occurred while trying to get all instances of type {0}", serviceType.Name), ex);
            }
        }

        public virtual TService GetInstance<TService>()
        {
            return (TService)GetInstance(typeof(TService), null);
        }

        public virtual TService GetInstance<TService>(string key)
        {
            return (TService)GetInstance(typeof(TService), key);
        }

        public virtual IEnumerable<TService> GetAllInstances<TService>()
        {
            return GetAllInstances(typeof(TService)).Cast<TService>();
        }
    }
}
