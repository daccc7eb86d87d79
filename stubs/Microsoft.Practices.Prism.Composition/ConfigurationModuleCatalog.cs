// Stands in for Prism 5's ConfigurationModuleCatalog and its configuration section (Composition assembly); written from its callers.
using System;
using System.Configuration;

namespace Microsoft.Practices.Prism.Modularity
{
    /// <summary>
    /// Module list from the application's .config:
    /// &lt;modules&gt;&lt;module assemblyFile="A.dll" moduleType="Ns.Type, A" moduleName="Name" startupLoaded="true"/&gt;&lt;/modules&gt;
    /// </summary>
    public class ConfigurationModuleCatalog : ModuleCatalog
    {
        public ConfigurationModuleCatalog()
        {
            Store = new ConfigurationStore();
        }

        public ConfigurationStore Store { get; set; }

        protected override void InnerLoad()
        {
            ModulesConfigurationSection section = Store.RetrieveModuleConfigurationSection();
            if (section == null)
            {
                return;
            }
            // Each element becomes a ModuleInfo with no dependencies in this stub, unlike Prism,
            // where a module element can list dependencies that are passed into the ModuleInfo.
            foreach (ModuleConfigurationElement element in section.Modules)
            {
                AddModule(new ModuleInfo(element.ModuleName, element.ModuleType)
                {
                    Ref = GetFileAbsoluteUri(element.AssemblyFile),
                    InitializationMode = element.StartupLoaded ? InitializationMode.WhenAvailable : InitializationMode.OnDemand
                });
            }
        }
    }

    /// <summary>Reads the "modules" section, from the application's own .config or from a given file.</summary>
    public class ConfigurationStore
    {
        private readonly string _configFilePath;

        public ConfigurationStore()
        {
        }

        public ConfigurationStore(string configFilePath)
        {
            _configFilePath = configFilePath;
        }

        public virtual ModulesConfigurationSection RetrieveModuleConfigurationSection()
        {
            if (_configFilePath == null)
            {
                return ConfigurationManager.GetSection("modules") as ModulesConfigurationSection;
            }
            var map = new ExeConfigurationFileMap { ExeConfigFilename = _configFilePath };
            Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            return configuration.GetSection("modules") as ModulesConfigurationSection;
        }
    }

    public class ModulesConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("", IsDefaultCollection = true, IsKey = false)]
        public ModuleConfigurationElementCollection Modules
        {
            get { return (ModuleConfigurationElementCollection)base[""]; }
            set { base[""] = value; }
        }
    }

    public class ModuleConfigurationElementCollection : ConfigurationElementCollection
    {
        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        protected override string ElementName
        {
            get { return "module"; }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new ModuleConfigurationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ModuleConfigurationElement)element).ModuleName;
        }
    }

    public class ModuleConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("assemblyFile", IsRequired = true)]
        public string AssemblyFile
        {
            get { return (string)base["assemblyFile"]; }
            set { base["assemblyFile"] = value; }
        }

        [ConfigurationProperty("moduleType", IsRequired = true)]
        public string ModuleType
        {
            get { return (string)base["moduleType"]; }
            set { base["moduleType"] = value; }
        }

        [ConfigurationProperty("moduleName", IsRequired = true, IsKey = true)]
        public string ModuleName
        {
            get { return (string)base["moduleName"]; }
            set { base["moduleName"] = value; }
        }

        [ConfigurationProperty("startupLoaded", IsRequired = false, DefaultValue = true)]
        public bool StartupLoaded
        {
            get { return (bool)base["startupLoaded"]; }
            set { base["startupLoaded"] = value; }
        }
    }
}
