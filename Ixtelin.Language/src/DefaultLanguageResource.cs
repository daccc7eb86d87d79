/*
 * Finds XML language files either in one folder on disk or among an assembly's embedded resources,
 * and hands them to the base LanguageResource by language tag. The constructor scans once. In File
 * mode it records the full paths of .xml and .dll files. In Embedded mode it parses a pack-style
 * URI to pick an assembly and a folder, then keeps the matching manifest resource names. Each
 * lookup walks that saved list and compares the entry's name without extension to the tag, first
 * exactly and then by primary subtag. GetLanguageDocument loads the chosen entry, reading the
 * embedded XML from inside a .dll when needed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Ixtelin.Language
{
    /// <summary>
    /// Locate resouce mode
    /// </summary>
    public enum LanguageLocateModes
    {        
        /// <summary>
        /// Locate from embedded assembly
        /// </summary>
        Embedded,

        /// <summary>
        /// Locate from file
        /// </summary>
        File
    }

    /// <summary>
    /// Default language resource
    /// </summary>
    public class DefaultLanguageResource : LanguageResource
    {        
        /// <summary>
        /// Create a instance
        /// </summary>
        public DefaultLanguageResource(string dir, LanguageLocateModes locateMode)
		{
            // The check has to come before the scan, because AnalyzeResourceDirectory trims dir
            // without testing it for null.
            if (dir == null) throw new ArgumentNullException("dir");

            // Every later lookup reads _locateMode to know whether _resourcePaths holds file paths
            // or manifest resource names.
            _locateMode = locateMode;
            AnalyzeResourceDirectory(dir, locateMode);
		}        

        /// <summary>
        /// Get contains ietf language tag list
        /// </summary>
        /// <returns></returns>
		public override List<string> GetContainsLanguageTags()
		{
            List<string> list = new List<string>();
            // In File mode the tag is the file name without extension, so a path ending in
            // en-US.xml gives en-US and zh-CN.dll gives zh-CN.
            if (_locateMode == LanguageLocateModes.File)
            {
                foreach (var path in _resourcePaths)
                {
                    list.Add(Path.GetFileNameWithoutExtension(path));
                }
            }
            else
            {
                // The prefix is the dotted form of the scanned folder. For assembly My-App and
                // folder Lang it is My_App.Lang., so My_App.Lang.en-US.xml leaves en-US.xml after
                // the cut and yields the tag en-US.
                string prefix = RelativePathToEmbeddedPath((_directory ?? string.Empty) + "/", _directoryAssembly);
                foreach (var name in _resourcePaths)
                {                    
                    // A name no longer than the prefix would leave an empty or negative remainder,
                    // so it is skipped.
                    if (name.Length <= prefix.Length) continue;

                    string relativePath = name.Substring(prefix.Length, name.Length - prefix.Length);
                    list.Add(Path.GetFileNameWithoutExtension(relativePath));
                }
            }
            return list;
		}

        /// <summary>
        /// Check the resource contains ietf language tag
        /// </summary>
        /// <param name="ietfLanguageTag"></param>
        /// <returns></returns>
		public override bool IsContains(string ietfLanguageTag)
		{
            // Only an exact, case-insensitive name match counts here, so en-GB is false when only
            // en-US exists.
            string resourcePath = GetContainsResourcePath(ietfLanguageTag);
            return !string.IsNullOrEmpty(resourcePath);
		}

        /// <summary>
        /// Check the resource supported the ietf language tag
        /// </summary>
        /// <param name="ietfLanguageTag"></param>
        /// <returns></returns>
        public override bool IsSupported(string ietfLanguageTag)
		{
            string resultIetfTag;
            // Unlike IsContains, this also accepts the primary-subtag fallback, so en-GB is true
            // when an en-US or en entry exists.
            string resourcePath = GetSupportedResourcePath(ietfLanguageTag, out resultIetfTag);
            return !string.IsNullOrEmpty(resourcePath);
		}

        /// <summary>
        /// Get language xml document
        /// </summary>
        /// <param name="ietfLanguageTag"></param>
        /// <param name="resultIetfLanguageTag"></param>
        /// <returns></returns>
        protected override XDocument GetLanguageDocument(string ietfLanguageTag, out string resultIetfLanguageTag)
		{
            // resultIetfLanguageTag receives the tag of the entry actually found, which can differ
            // from the request after a fallback.
            string resourceName = GetSupportedResourcePath(ietfLanguageTag, out resultIetfLanguageTag);
            if (string.IsNullOrEmpty(resourceName))
            {
                throw new Exception(string.Format("Get supported resource name failed, ietfLanguageTag={0}", ietfLanguageTag));
            }

		    XDocument doc;
            if (_locateMode == LanguageLocateModes.File)
            {
                string extension = Path.GetExtension(resourceName);
                // A .dll entry comes from the File scan, and the XML is read from a resource
                // inside that assembly.
                if (string.Equals(".dll", extension, StringComparison.InvariantCultureIgnoreCase))
                {
                    var assembly = Assembly.LoadFile(resourceName);
                    // For zh-CN.dll the suffix is .zh-CN.xml, so the first manifest name ending
                    // with it (case ignored) is loaded, whatever namespace comes before it.
                    string endName = "." + Path.GetFileNameWithoutExtension(resourceName) + ".xml";
                    string resourcePath = null;
                    foreach (var path in assembly.GetManifestResourceNames())
                    {
                        if (path.EndsWith(endName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            resourcePath = path;
                            break;
                        }
                    }
                    if (resourcePath == null)
                    {
                        throw new Exception(string.Format("Can not find file={0} in dll={1}", Path.GetFileNameWithoutExtension(resourceName) + ".xml", resourceName));
                    }

                    // The using block closes the resource stream once XDocument.Load has read it
                    // fully.
                    using (var stream = assembly.GetManifestResourceStream(resourcePath))
                    {
                        doc = XDocument.Load(stream);
                    }
                }
                else
                {
                    using (var stream = File.OpenRead(resourceName))
                    {
                        doc = XDocument.Load(stream);
                    }
                }
            }
            else
            {
                if (_directoryAssembly == null) throw new Exception("Directory assembly is null");

                using (var stream = _directoryAssembly.GetManifestResourceStream(resourceName))
                {
                    doc = XDocument.Load(stream);
                }
            }
		    return doc;
		}

        /// <summary>
        /// Get supported resource name by ietf tag
        /// </summary>
        /// <param name="ietfLanguageTag"></param>
        /// <param name="resultIetfTag"></param>
        /// <returns></returns>
        private string GetSupportedResourcePath(string ietfLanguageTag, out string resultIetfTag)
        {
            // An exact match wins, and the primary-subtag search runs only when there is none.
            string path = GetContainsResourcePath(ietfLanguageTag);
            if (!string.IsNullOrEmpty(path))
            {
                resultIetfTag = ietfLanguageTag;
                return path;
            }
            // The primary subtag is the text before the first hyphen: en-GB gives en and the
            // prefix en-. The request then matches en-US.xml or en.xml, whichever comes first in
            // _resourcePaths, so scan order decides among several candidates.
            string primaryTag = ietfLanguageTag.Split('-')[0];
            string primaryPrefix = primaryTag + "-";

            if (_locateMode == LanguageLocateModes.File)
            {
                foreach (var item in _resourcePaths)
                {
                    string name = Path.GetFileNameWithoutExtension(item);
                    if(name.StartsWith(primaryPrefix, StringComparison.InvariantCultureIgnoreCase) 
                        || string.Equals(primaryTag, name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The result tag is the entry's own name, for example en-US, not the
                        // requested en-GB.
                        resultIetfTag = name;
                        return item;
                    }
                }
            }
            else
            {
                string prefix = RelativePathToEmbeddedPath((_directory ?? string.Empty) + "/", _directoryAssembly);
                foreach (var item in _resourcePaths)
                {
                    if (item.Length <= prefix.Length) continue;

                    string relativePath = item.Substring(prefix.Length, item.Length - prefix.Length);
                    string name = Path.GetFileNameWithoutExtension(relativePath);
                    // Matching works the same as in File mode, but on the name left after cutting
                    // the folder prefix from the manifest name.
                    if (name.StartsWith(primaryPrefix, StringComparison.InvariantCultureIgnoreCase) 
                        || string.Equals(primaryTag, name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        resultIetfTag = name;
                        return item;
                    }
                }
            }

            // Both outputs are null when nothing matches, and callers test the returned path for
            // that.
            resultIetfTag = null;
            return null;
        }

        /// <summary>
        /// Get contains resource path by ietf tag
        /// </summary>
        /// <param name="ietfLanguageTag"></param>
        /// <returns></returns>
        private string GetContainsResourcePath(string ietfLanguageTag)
        {
            if (_locateMode == LanguageLocateModes.File)
            {
                foreach (var item in _resourcePaths)
                {
                    // The comparison ignores case, so EN-us matches a file named en-US.xml.
                    if (string.Equals(Path.GetFileNameWithoutExtension(item), ietfLanguageTag, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return item;
                    }
                }
                return null;
            }
            // This is the same folder prefix as in GetContainsLanguageTags, so both methods see
            // the same tag for each entry.
            string prefix = RelativePathToEmbeddedPath((_directory ?? string.Empty) + "/", _directoryAssembly);
            foreach (var item in _resourcePaths)
            {
                if (item.Length <= prefix.Length) continue;

                string relativePath = item.Substring(prefix.Length, item.Length - prefix.Length);
                if (string.Equals(Path.GetFileNameWithoutExtension(relativePath), ietfLanguageTag, StringComparison.InvariantCultureIgnoreCase))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Analyze resource directory
        /// </summary>
        private void AnalyzeResourceDirectory(
            string dir, 
            LanguageLocateModes locateMode)
        {
            if (locateMode == LanguageLocateModes.File)
            {
                // Leading slashes are removed, so /Lang resolves relative to the current working
                // directory. A blank result falls back to the application's base directory.
                dir = dir.TrimStart('/');
                if (string.IsNullOrWhiteSpace(dir))
                {
                    dir = AppDomain.CurrentDomain.BaseDirectory;
                }

                DirectoryInfo info = new DirectoryInfo(dir);
                // A missing folder leaves the list empty instead of throwing, and every later
                // lookup then finds nothing.
                if (info.Exists)
                {
                    // Only the top folder is scanned. Files ending in .xml or .dll (case ignored)
                    // are kept as full paths.
                    var files = info.EnumerateFiles("*.*", SearchOption.TopDirectoryOnly);
                    foreach (var fileInfo in files)
                    {
                        if (string.Equals(".xml", fileInfo.Extension, StringComparison.InvariantCultureIgnoreCase)
                            || string.Equals(".dll", fileInfo.Extension, StringComparison.InvariantCultureIgnoreCase))
                        {
                            _resourcePaths.Add(fileInfo.FullName);
                        }
                    }
                }
                return;
            }

            // Parse url
            Regex reg = new Regex(@"^(?<prefix>pack://application:,,,)?(/(?<assemblyName>[^;]+)(;[^;]+){0,2};component/)?(?<path>.+)?$", RegexOptions.IgnoreCase);
            var m = reg.Match(dir.Trim());
            if (!m.Success) return;

            // Get directory
            string directory = null;
            Group pathG = m.Groups["path"];
            if (pathG.Success)
            {
                // Slashes are trimmed from both ends, so Lang/ becomes Lang.
                directory = pathG.Value.Trim('/');
            }
            else
            {
                directory = string.Empty;
            }

            // Get assembly
            Assembly assembly = null;
            Group assemblyNameG = m.Groups["assemblyName"];
            if (!assemblyNameG.Success)
            {
                // When no assembly is named, the entry assembly's resources are searched.
                assembly = Assembly.GetEntryAssembly();
            }
            else
            {
                string assemblyName = assemblyNameG.Value;
                // An already-loaded assembly is matched by exact simple name. Failing that,
                // AssemblyName.dll is looked for relative to the current working directory and
                // loaded from its full path.
                assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(p => p.GetName().Name == assemblyName);
                if (assembly == null)
                {
                    string fileName = assemblyName + ".dll";
                    if (File.Exists(fileName))
                    {
                        assembly = Assembly.LoadFile(Path.GetFullPath(fileName));
                    }
                }
                if (assembly == null) throw new Exception(
                    string.Format("Can not find resource assembly, assembly={0}",
                        assemblyName));
            }

            // Filter resource paths
            _directoryAssembly = assembly;
            _directory = directory;            
            var tmp = assembly.GetManifestResourceNames();
            // With no folder, every manifest name is kept whatever its extension. Otherwise only
            // .xml names under the folder's dotted prefix are kept.
            if (string.IsNullOrEmpty(directory))
            {
                _resourcePaths.AddRange(tmp);
            }
            else
            {
                // The trailing slash makes the prefix end in a dot, for example My_App.Lang., so a
                // sibling such as My_App.LangExtra.en.xml does not match.
                string nameSpacePath = RelativePathToEmbeddedPath(directory + "/", assembly);
                foreach (var item in tmp)
                {
                    if (item.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase)
                        && item.StartsWith(nameSpacePath, StringComparison.InvariantCultureIgnoreCase))
                    {
                        _resourcePaths.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a dotted resource-name prefix from the assembly's simple name, with hyphens
        /// turned into underscores, followed by the path, with slashes turned into dots. A trailing
        /// dot is added only when the input ended with a slash. So Lang/Sub/ with My-App gives
        /// My_App.Lang.Sub., and / alone gives My_App.
        /// </summary>
        private string RelativePathToEmbeddedPath(
            string relativePath, 
            Assembly assembly)
        {
            relativePath = relativePath ?? string.Empty;
            string nameSpacePath;
            // The trailing-slash test has to run before the trim, which would otherwise erase it.
            bool isEndWith = relativePath.EndsWith("/");
            relativePath = relativePath.Trim('/');
            if (string.IsNullOrEmpty(relativePath))
            {
                nameSpacePath = assembly.GetName().Name.Replace('-', '_');
            }
            else
            {
                nameSpacePath = string.Format("{0}.{1}", 
                    assembly.GetName().Name.Replace('-', '_'), 
                    relativePath.Replace('/', '.'));
            }
            if (isEndWith)
            {
                nameSpacePath += ".";
            }

            return nameSpacePath;
        }

        private LanguageLocateModes _locateMode;
        /// <summary>
        /// Holds full file paths in File mode and manifest resource names in Embedded mode. It is
        /// filled only during construction and only read afterwards.
        /// </summary>
        private List<string> _resourcePaths = new List<string>();
        /// <summary>
        /// Set only in Embedded mode after the URI parses. _directory holds the folder without its
        /// surrounding slashes and may be empty.
        /// </summary>
        private Assembly _directoryAssembly;
        private string _directory;
	}
}
