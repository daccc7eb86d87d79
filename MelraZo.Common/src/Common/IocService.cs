using System;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Practices.ServiceLocation;

namespace MelraZo.Common.Common
{
    /// <summary>
    /// Static front for the container's service locator, set once by the bootstrapper.
    /// </summary>
    public static class IocService
    {
        private static IServiceLocator _serviceLocator;

        public static void Initialize(IServiceLocator serviceLocator)
        {
            _serviceLocator = serviceLocator;
        }

        /// <summary>
        /// The exported instance of T; null (default) when nothing exports T.
        /// </summary>
        public static T GetInstance<T>()
        {
            try
            {
                return _serviceLocator.GetInstance<T>();
            }
            catch (ActivationException)
            {
                return default(T);
            }
        }

        /// <summary>
        /// The instance exported under the contract name; throws ActivationException when nothing
        /// is exported under it.
        /// </summary>
        public static T GetInstance<T>(string key)
        {
            return _serviceLocator.GetInstance<T>(key);
        }

        /// <summary>
        /// The Export attribute on the object's type; null when the type has none.
        /// </summary>
        public static ExportAttribute GetExportAttribute(object obj)
        {
            if (obj == null) throw new ArgumentNullException("obj");

            return obj.GetType().GetCustomAttributes(typeof(ExportAttribute), true)
                .OfType<ExportAttribute>()
                .FirstOrDefault();
        }
    }
}
