// Stands in for Prism 5 Microsoft.Practices.Prism.Modularity (in the Composition assembly); written from its callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Microsoft.Practices.Prism.Modularity
{
    /// <summary>A module: initialized once, when the module manager loads it.</summary>
    public interface IModule
    {
        void Initialize();
    }

    public enum InitializationMode
    {
        /// <summary>Loaded and initialized when the module manager runs.</summary>
        WhenAvailable,
        /// <summary>Loaded only when asked for by name.</summary>
        OnDemand
    }

    public enum ModuleState
    {
        NotStarted,
        ReadyForInitialization,
        Initializing,
        Initialized
    }

    /// <summary>What the catalog knows of one module.</summary>
    public class ModuleInfo
    {
        public ModuleInfo()
            : this(null, null)
        {
        }

        public ModuleInfo(string name, string type, params string[] dependsOn)
        {
            ModuleName = name;
            ModuleType = type;
            DependsOn = new Collection<string>((dependsOn ?? new string[0]).ToList());
        }

        public string ModuleName { get; set; }

        /// <summary>Assembly-qualified type name of the module class.</summary>
        public string ModuleType { get; set; }

        public Collection<string> DependsOn { get; set; }

        public InitializationMode InitializationMode { get; set; }

        /// <summary>Where the module's assembly is (file:// URI), or null when it is already loaded.</summary>
        public string Ref { get; set; }

        public ModuleState State { get; set; }
    }

    public class ModularityException : Exception
    {
        public ModularityException(string moduleName, string message)
            : this(moduleName, message, null)
        {
        }

        public ModularityException(string moduleName, string message, Exception innerException)
            : base(message, innerException)
        {
            ModuleName = moduleName;
        }

        public string ModuleName { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        IEnumerable<ModuleInfo> GetDependentModules(ModuleInfo moduleInfo);

        IEnumerable<ModuleInfo> CompleteListWithDependencies(IEnumerable<ModuleInfo> modules);

        void Initialize();

        void AddModule(ModuleInfo moduleInfo);
    }

    /// <summary>Modules in the order they were added; filled by InnerLoad on first use.</summary>
    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> _items = new List<ModuleInfo>();
        private bool _isLoaded;

        public IEnumerable<ModuleInfo> Modules
        {
            get
            {
                Load();
                return _items.ToList();
            }
        }

        public void Initialize()
        {
            Load();
            foreach (ModuleInfo module in _items)
            {
                // Throws when a module names a dependency the catalog does not have.
                CompleteListWithDependencies(new[] { module });
            }
        }

        public void Load()
        {
            if (!_isLoaded)
            {
                _isLoaded = true;
                InnerLoad();
            }
        }

        protected virtual void InnerLoad()
        {
        }

        public virtual void AddModule(ModuleInfo moduleInfo)
        {
            if (_items.Any(m => m.ModuleName == moduleInfo.ModuleName))
            {
                throw new ModularityException(moduleInfo.ModuleName, string.Format("A module with the name {0} is already in the catalog.", moduleInfo.ModuleName));
            }
            _items.Add(moduleInfo);
        }

        public virtual IEnumerable<ModuleInfo> GetDependentModules(ModuleInfo moduleInfo)
        {
            foreach (string name in moduleInfo.DependsOn)
            {
                ModuleInfo dependency = _items.FirstOrDefault(m => m.ModuleName == name);
                if (dependency == null)
                {
                    throw new ModularityException(moduleInfo.ModuleName, string.Format("Module {0} depends on {1}, which is not in the catalog.", moduleInfo.ModuleName, name));
                }
                yield return dependency;
            }
        }

        /// <summary>The given modules with everything they depend on, dependencies first.</summary>
        public virtual IEnumerable<ModuleInfo> CompleteListWithDependencies(IEnumerable<ModuleInfo> modules)
        {
            var result = new List<ModuleInfo>();
            foreach (ModuleInfo module in modules)
            {
                AddWithDependencies(module, result, new HashSet<string>());
            }
            return result;
        }

        private void AddWithDependencies(ModuleInfo module, List<ModuleInfo> result, HashSet<string> visiting)
        {
            if (result.Contains(module))
            {
                return;
            }
            if (!visiting.Add(module.ModuleName))
            {
                throw new ModularityException(module.ModuleName, string.Format("Module {0} depends on itself through its dependencies.", module.ModuleName));
            }
            foreach (ModuleInfo dependency in GetDependentModules(module))
            {
                AddWithDependencies(dependency, result, visiting);
            }
            result.Add(module);
        }

        /// <summary>A file path made absolute (relative to the application folder) as a file:// URI.</summary>
        protected static string GetFileAbsoluteUri(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }
            string path = Path.IsPathRooted(filePath) ? filePath : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, filePath);
            return new Uri(Path.GetFullPath(path)).AbsoluteUri;
        }
    }

    public class LoadModuleCompletedEventArgs : EventArgs
    {
        public LoadModuleCompletedEventArgs(ModuleInfo moduleInfo, Exception error)
        {
            ModuleInfo = moduleInfo;
            Error = error;
        }

        public ModuleInfo ModuleInfo { get; private set; }

        public Exception Error { get; private set; }

        /// <summary>Set by a handler that dealt with Error, so the manager does not rethrow it.</summary>
        public bool IsErrorHandled { get; set; }
    }

    /// <summary>Loads modules from the catalog and initializes them.</summary>
    public interface IModuleManager
    {
        /// <summary>Loads and initializes every WhenAvailable module.</summary>
        void Run();

        /// <summary>Loads and initializes the named module (and what it depends on).</summary>
        void LoadModule(string moduleName);

        event EventHandler<LoadModuleCompletedEventArgs> LoadModuleCompleted;
    }
}
