// Stand-in for the services of the maker's installer library Ixtelin.DalveLioCommon (not shipped): the
// manifest comes from the server set in the app's .config (appSettings "ManifestServerUrl"), the modules it
// lists are downloaded, checked and unpacked into the install folder, and a record of the installed files
// lets the uninstaller remove them.
namespace Ixtelin.DalveLioCommon
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using Microsoft.Practices.Prism.Events;
    using Unity;
    using UpdateUtility;

    /// <summary>The product as the server describes it.</summary>
    [XmlRoot("Product")]
    public class ProductManifest
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        /// <summary>File to start after installing, relative to the install folder.</summary>
        [XmlAttribute]
        public string Executable { get; set; }

        public string Description { get; set; }

        [XmlArray("Modules")]
        [XmlArrayItem("Module")]
        public List<ModuleManifest> Modules { get; set; } = new List<ModuleManifest>();
    }

    public class ModuleManifest
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public string Url { get; set; }

        [XmlAttribute]
        public string Md5 { get; set; }

        /// <summary>A .zip is unpacked into the install folder; any other file is copied there.</summary>
        [XmlAttribute]
        public string FileName { get; set; }
    }

    /// <summary>What was installed, kept on this machine for the uninstaller.</summary>
    [DataContract]
    public class InstalledProduct
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string InstallDirectory { get; set; }

        [DataMember]
        public string Executable { get; set; }

        [DataMember]
        public List<InstalledModule> Modules { get; set; } = new List<InstalledModule>();
    }

    [DataContract]
    public class InstalledModule
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public List<string> Files { get; set; } = new List<string>();
    }

    public interface IServicesHelper
    {
        string ManifestUrl { get; }
    }

    public class ServicesHelper : IServicesHelper
    {
        public string ManifestUrl => ConfigurationManager.AppSettings["ManifestServerUrl"];
    }

    public interface IManifestConverter
    {
        ProductManifest Convert(string serverManifest);
    }

    public class ManifestConverter : IManifestConverter
    {
        private readonly IXmlSerializer serverXmlSerializer;

        public ManifestConverter([Dependency("ServerXmlSerializer")] IXmlSerializer serverXmlSerializer)
        {
            this.serverXmlSerializer = serverXmlSerializer;
        }

        public ProductManifest Convert(string serverManifest)
        {
            return this.serverXmlSerializer.Deserialize<ProductManifest>(serverManifest);
        }
    }

    public interface IServerManifestDownloader
    {
        /// <summary>The manifest of the last successful download, or null.</summary>
        ProductManifest Manifest { get; }

        ProductManifest Download();
    }

    public class ServerManifestDownloader : IServerManifestDownloader
    {
        // The downloader is made anew on each resolve; the pages share the downloaded manifest.
        private static ProductManifest lastManifest;

        private readonly IRequestHandler requestHandler;
        private readonly IManifestConverter manifestConverter;
        private readonly IServicesHelper servicesHelper;
        private readonly IEventAggregator eventAggregator;

        public ServerManifestDownloader(IRequestHandler requestHandler, IManifestConverter manifestConverter, IServicesHelper servicesHelper, IEventAggregator eventAggregator)
        {
            this.requestHandler = requestHandler;
            this.manifestConverter = manifestConverter;
            this.servicesHelper = servicesHelper;
            this.eventAggregator = eventAggregator;
        }

        public ProductManifest Manifest => lastManifest;

        public ProductManifest Download()
        {
            this.eventAggregator.GetEvent<ManifestDownloadEvent>().Publish(new ManifestDownloadEventArgs(true));
            try
            {
                lastManifest = this.manifestConverter.Convert(this.requestHandler.GetString(this.servicesHelper.ManifestUrl));
                return lastManifest;
            }
            finally
            {
                this.eventAggregator.GetEvent<ManifestDownloadEvent>().Publish(new ManifestDownloadEventArgs(false));
            }
        }
    }

    /// <summary>Registered by the installer; none of its members is called.</summary>
    public interface IServerDeviceInfoDownloader
    {
    }

    public class ServerDeviceInfoDownloader : IServerDeviceInfoDownloader
    {
    }

    /// <summary>Registered by the installer; none of its members is called.</summary>
    public interface IImageCacher
    {
    }

    public class ImageCacher : IImageCacher
    {
    }

    public interface IInstallFilePathFactory
    {
        string RegistrationFile { get; }

        string GetInstallDirectory(ProductManifest manifest);

        string GetDownloadPath(ModuleManifest module);
    }

    /// <summary>Installs for the current user (no elevation needed), under the local application data folder.</summary>
    public class InstallFilePathFactory : IInstallFilePathFactory
    {
        public string RegistrationFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DalveLio", "Installed.dat");

        public string GetInstallDirectory(ProductManifest manifest)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs", manifest.Name);
        }

        public string GetDownloadPath(ModuleManifest module)
        {
            return Path.Combine(Path.GetTempPath(), "DalveLio", module.FileName);
        }
    }

    public class DownloadItem
    {
        public string Url { get; set; }

        public string TargetPath { get; set; }

        public string Md5 { get; set; }
    }

    public interface IDownloadItemFactory
    {
        DownloadItem Create(ModuleManifest module);
    }

    public class DownloadItemFactory : IDownloadItemFactory
    {
        private readonly IInstallFilePathFactory installFilePathFactory;

        public DownloadItemFactory(IInstallFilePathFactory installFilePathFactory)
        {
            this.installFilePathFactory = installFilePathFactory;
        }

        public DownloadItem Create(ModuleManifest module)
        {
            return new DownloadItem { Url = module.Url, TargetPath = this.installFilePathFactory.GetDownloadPath(module), Md5 = module.Md5 };
        }
    }

    /// <summary>Puts one downloaded file into the install folder.</summary>
    public class InstallItem
    {
        public InstallItem(string sourcePath, string installDirectory)
        {
            this.SourcePath = sourcePath;
            this.InstallDirectory = installDirectory;
        }

        public string SourcePath { get; private set; }

        public string InstallDirectory { get; private set; }

        /// <summary>Unpacks a .zip (or copies any other file) and returns the files written.</summary>
        public List<string> Install()
        {
            var files = new List<string>();
            Directory.CreateDirectory(this.InstallDirectory);
            if (string.Equals(Path.GetExtension(this.SourcePath), ".zip", StringComparison.OrdinalIgnoreCase))
            {
                using (var archive = ZipFile.OpenRead(this.SourcePath))
                {
                    foreach (var entry in archive.Entries.Where(e => !string.IsNullOrEmpty(e.Name)))
                    {
                        var target = Path.GetFullPath(Path.Combine(this.InstallDirectory, entry.FullName));
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        entry.ExtractToFile(target, true);
                        files.Add(target);
                    }
                }
            }
            else
            {
                var target = Path.Combine(this.InstallDirectory, Path.GetFileName(this.SourcePath));
                File.Copy(this.SourcePath, target, true);
                files.Add(target);
            }

            return files;
        }
    }

    public interface IInstallItemFactory
    {
        InstallItem Create(DownloadItem downloadItem, string installDirectory);
    }

    public class InstallItemFactory : IInstallItemFactory
    {
        public InstallItem Create(DownloadItem downloadItem, string installDirectory)
        {
            return new InstallItem(downloadItem.TargetPath, installDirectory);
        }
    }

    public interface IModuleRegistrationHelper
    {
        /// <summary>The installed product, or null when nothing is installed.</summary>
        InstalledProduct Load();

        void Save(InstalledProduct product);

        void Delete();
    }

    public class ModuleRegistrationHelper : IModuleRegistrationHelper
    {
        private readonly IInstallFilePathFactory installFilePathFactory;
        private readonly IXmlSerializer cryptoXmlSerializer;

        public ModuleRegistrationHelper(IInstallFilePathFactory installFilePathFactory, [Dependency("CryptoXmlSerializer")] IXmlSerializer cryptoXmlSerializer)
        {
            this.installFilePathFactory = installFilePathFactory;
            this.cryptoXmlSerializer = cryptoXmlSerializer;
        }

        public InstalledProduct Load()
        {
            var file = this.installFilePathFactory.RegistrationFile;
            return File.Exists(file) ? this.cryptoXmlSerializer.Deserialize<InstalledProduct>(File.ReadAllText(file)) : null;
        }

        public void Save(InstalledProduct product)
        {
            var file = this.installFilePathFactory.RegistrationFile;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, this.cryptoXmlSerializer.Serialize(product));
        }

        public void Delete()
        {
            File.Delete(this.installFilePathFactory.RegistrationFile);
        }
    }

    public interface ICleaner
    {
        /// <summary>Deletes the module's files and the folders they leave empty, up to the install folder.</summary>
        void Remove(InstalledModule module, string installDirectory);
    }

    public class Cleaner : ICleaner
    {
        public void Remove(InstalledModule module, string installDirectory)
        {
            var root = Path.GetFullPath(installDirectory);
            foreach (var file in module.Files)
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }

                var directory = Path.GetDirectoryName(file);
                while (directory != null && directory.StartsWith(root, StringComparison.OrdinalIgnoreCase)
                    && Directory.Exists(directory) && !Directory.EnumerateFileSystemEntries(directory).Any())
                {
                    Directory.Delete(directory);
                    directory = Path.GetDirectoryName(directory);
                }
            }
        }
    }

    public interface IProcessStarter
    {
        void Start(string fileName, string arguments);
    }

    public class ProcessStarter : IProcessStarter
    {
        public void Start(string fileName, string arguments)
        {
            Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = true });
        }
    }
}
