using System;
using System.Linq;
using System.Reflection;

namespace MelraZo.Common.Common
{
    public static class AppDomainHelper
    {
        /// <summary>
        /// Gets the assembly that was already loaded in the curernt App Domain, by its name
        /// </summary>
        /// <param name="name">The name of the assembly</param>
        /// <returns>null if the assembly was not found</returns>
        public static Assembly GetAssembly(string name)
        {
            // The first loaded assembly whose simple name matches exactly, compared
            // case-sensitively; returns null if none matches.
            return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(p => p.GetName().Name == name);
        }
    }
}
