// Stands in for Prism 5 Microsoft.Practices.Prism.Modularity (in the Composition assembly); written from its callers.
using System;
using System.Collections.Generic;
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
        public ModuleInfo(string name, string type)
        {
            ModuleName = name;
            ModuleType = type;
        }

        public string ModuleName { get; set; }

        /// <summary>Assembly-qualified type name of the module class.</summary>
        public string ModuleType { get; set; }

        public InitializationMode InitializationMode { get; set; }

        /// <summary>Where the module's assembly is (file:// URI), or null when it is already loaded.</summary>
        public string Ref { get; set; }

        public ModuleState State { get; set; }
    }

    public class ModularityException : Exception
    {
        public ModularityException(string message)
            : this(message, null)
        {
        }

        public ModularityException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        void Initialize();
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
                throw new ModularityException(string.Format("A module with the name {0} is already in the catalog.", moduleInfo.ModuleName));
            }
            _items.Add(moduleInfo);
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

    /// <summary>Loads modules from the catalog and initializes them.</summary>
    public interface IModuleManager
    {
        /// <summary>Loads and initializes every WhenAvailable module.</summary>
        void Run();

        /// <summary>Loads and initializes the named module.</summary>
        void LoadModule(string moduleName);
    }
}
