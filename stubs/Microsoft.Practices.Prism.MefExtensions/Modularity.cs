// Stands in for Prism 5 Microsoft.Practices.Prism.MefExtensions.Modularity (ModuleExport, MEF module manager); written from its callers.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;

namespace Microsoft.Practices.Prism.MefExtensions.Modularity
{
    /// <summary>Exports a class as IModule, with its module name (default: the class name) as metadata.</summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleExportAttribute : ExportAttribute
    {
        public ModuleExportAttribute(Type moduleType)
            : this(moduleType.Name, moduleType)
        {
        }

        public ModuleExportAttribute(string moduleName, Type moduleType)
            : base(typeof(IModule))
        {
            ModuleName = moduleName;
            ModuleType = moduleType;
        }

        /// <summary>
        /// Prism 5's ModuleExportAttribute also has InitializationMode and DependsOnModuleNames,
        /// and this stub has neither.
        /// </summary>
        public string ModuleName { get; private set; }

        public Type ModuleType { get; private set; }
    }

    /// <summary>
    /// Loads a catalog module by putting its assembly (ModuleInfo.Ref) into the aggregate catalog,
    /// then initializes the [ModuleExport] module of that name; a module is initialized only once.
    /// </summary>
    public class MefModuleManager : IModuleManager
    {
        private readonly IModuleCatalog _moduleCatalog;
        private readonly AggregateCatalog _aggregateCatalog;
        private readonly CompositionContainer _container;
        private readonly ILoggerFacade _logger;
        private readonly object _lock = new object();

        public MefModuleManager(IModuleCatalog moduleCatalog, AggregateCatalog aggregateCatalog, CompositionContainer container, ILoggerFacade logger)
        {
            _moduleCatalog = moduleCatalog;
            _aggregateCatalog = aggregateCatalog;
            _container = container;
            _logger = logger ?? new EmptyLogger();
        }

        public void Run()
        {
            _moduleCatalog.Initialize();
            // Prism 5's MEF module manager also adds each discovered [ModuleExport] to the catalog
            // and loads a module's dependencies first; here only modules already in the catalog
            // load, and in catalog order.
            LoadModules(_moduleCatalog.Modules.Where(m => m.InitializationMode == InitializationMode.WhenAvailable));
        }

        public void LoadModule(string moduleName)
        {
            ModuleInfo module = _moduleCatalog.Modules.FirstOrDefault(m => m.ModuleName == moduleName);
            if (module == null)
            {
                // Prism 5 throws ModuleNotFoundException here instead.
                throw new ModularityException(string.Format("Module {0} was not found in the module catalog.", moduleName));
            }
            LoadModules(new[] { module });
        }

        private void LoadModules(IEnumerable<ModuleInfo> modules)
        {
            lock (_lock)
            {
                foreach (ModuleInfo module in modules.ToList())
                {
                    if (module.State == ModuleState.NotStarted)
                    {
                        LoadAndInitialize(module);
                    }
                }
            }
        }

        private void LoadAndInitialize(ModuleInfo moduleInfo)
        {
            try
            {
                AddModuleAssembly(moduleInfo);
                moduleInfo.State = ModuleState.ReadyForInitialization;
                IModule module = FindModule(moduleInfo);
                moduleInfo.State = ModuleState.Initializing;
                _logger.Log(string.Format("Initializing module {0}.", moduleInfo.ModuleName), Category.Debug, Priority.Low);
                module.Initialize();
                moduleInfo.State = ModuleState.Initialized;
            }
            catch (Exception e)
            {
                _logger.Log(string.Format("Loading module {0} failed: {1}", moduleInfo.ModuleName, e), Category.Exception, Priority.High);
                // Every failure becomes a plain ModularityException here, while Prism 5 throws its
                // subclasses, such as ModuleInitializeException for a failing Initialize.
                throw new ModularityException(string.Format("An exception occurred while initializing module '{0}'.", moduleInfo.ModuleName), e);
            }
        }

        private void AddModuleAssembly(ModuleInfo moduleInfo)
        {
            Assembly assembly;
            if (!string.IsNullOrEmpty(moduleInfo.Ref))
            {
                string path = new Uri(moduleInfo.Ref).LocalPath;
                if (!File.Exists(path))
                {
                    throw new FileNotFoundException(string.Format("The assembly of module {0} was not found.", moduleInfo.ModuleName), path);
                }
                assembly = Assembly.LoadFrom(path);
            }
            else
            {
                Type type = Type.GetType(moduleInfo.ModuleType, false);
                if (type == null)
                {
                    return;
                }
                assembly = type.Assembly;
            }
            if (!_aggregateCatalog.Catalogs.OfType<AssemblyCatalog>().Any(c => c.Assembly == assembly))
            {
                _aggregateCatalog.Catalogs.Add(new AssemblyCatalog(assembly));
            }
        }

        private IModule FindModule(ModuleInfo moduleInfo)
        {
            string typeName = (moduleInfo.ModuleType ?? string.Empty).Split(',')[0].Trim();
            foreach (Lazy<IModule, IDictionary<string, object>> export in _container.GetExports<IModule, IDictionary<string, object>>())
            {
                object name;
                object type;
                export.Metadata.TryGetValue("ModuleName", out name);
                export.Metadata.TryGetValue("ModuleType", out type);
                if (moduleInfo.ModuleName == name as string || (type is Type && ((Type)type).FullName == typeName))
                {
                    return export.Value;
                }
            }
            throw new ModularityException(string.Format("No [ModuleExport] module named {0} was found.", moduleInfo.ModuleName));
        }
    }
}
