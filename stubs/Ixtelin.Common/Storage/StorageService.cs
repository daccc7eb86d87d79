// Stand-in for Ixtelin.Common.Storage.StorageService of the maker's Ixtelin.Common library:
// text files under per-application and per-user folders, read and written for real.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Ixtelin.Common.Logging;

namespace Ixtelin.Common.Storage
{
    /// <summary>
    /// Reads and writes text files in the StorageFolders. A file saved without flush is kept in
    /// memory (reads see it) until FlushAllFile or a later flushed save writes it to disk.
    /// </summary>
    public static class StorageService
    {
        private static readonly object _lock = new object();
        private static readonly Dictionary<string, string> _pendingFiles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static string _companyName = "Ixtelin";
        private static string _appName = "Default";
        private static string _userAccount;
        private static IIxtelinLogger _logger;

        public static void SetAppName(string companyName, string appName)
        {
            if (string.IsNullOrEmpty(companyName)) throw new ArgumentNullException("companyName");
            if (string.IsNullOrEmpty(appName)) throw new ArgumentNullException("appName");

            FlushAllFile();
            _companyName = companyName;
            _appName = appName;
        }

        public static void SetLogger(IIxtelinLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Sets the account whose folder holds the per-user StorageFolders.
        /// </summary>
        public static void SetUserAccount(string account)
        {
            if (string.IsNullOrEmpty(account)) throw new ArgumentNullException("account");

            FlushAllFile();
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                account = account.Replace(c, '_');
            }
            _userAccount = account;
        }

        /// <summary>
        /// The full path of the folder; the folder is created when missing.
        /// </summary>
        public static string GetFolderPath(StorageFolders folder)
        {
            string path;
            switch (folder)
            {
                case StorageFolders.ApplicationData:
                    path = GetAppFolder(Environment.SpecialFolder.LocalApplicationData);
                    break;
                case StorageFolders.Roaming:
                    path = GetAppFolder(Environment.SpecialFolder.ApplicationData);
                    break;
                case StorageFolders.Common:
                    path = GetAppFolder(Environment.SpecialFolder.CommonApplicationData);
                    break;
                case StorageFolders.Settings:
                    path = Path.Combine(GetFolderPath(StorageFolders.ApplicationData), "Settings");
                    break;
                case StorageFolders.Cache:
                    path = Path.Combine(GetFolderPath(StorageFolders.ApplicationData), "Cache");
                    break;
                case StorageFolders.Data:
                    path = Path.Combine(GetFolderPath(StorageFolders.ApplicationData), "Data");
                    break;
                case StorageFolders.Thirdpart:
                    path = Path.Combine(GetFolderPath(StorageFolders.Roaming), "Thirdpart");
                    break;
                case StorageFolders.CortexFolder:
                    if (string.IsNullOrEmpty(_userAccount))
                    {
                        throw new InvalidOperationException("The user account is not set.");
                    }
                    path = Path.Combine(GetFolderPath(StorageFolders.ApplicationData), "Users", _userAccount);
                    break;
                case StorageFolders.UserData:
                    path = Path.Combine(GetFolderPath(StorageFolders.CortexFolder), "Data");
                    break;
                case StorageFolders.ConfigFolder:
                    path = Path.Combine(GetFolderPath(StorageFolders.CortexFolder), "Config");
                    break;
                case StorageFolders.CacheFolder:
                    path = Path.Combine(GetFolderPath(StorageFolders.CortexFolder), "Cache");
                    break;
                default:
                    throw new ArgumentOutOfRangeException("folder");
            }

            Directory.CreateDirectory(path);
            return path;
        }

        public static string GetFilePath(StorageFolders folder, string fileName)
        {
            return Path.Combine(GetFolderPath(folder), fileName);
        }

        /// <summary>
        /// The file's text, or null when there is no such file.
        /// </summary>
        public static string GetFile(StorageFolders folder, string fileName)
        {
            return ReadFile(GetFilePath(folder, fileName));
        }

        public static string GetFile(StorageFolders folder, string subFolder, string fileName)
        {
            return ReadFile(Path.Combine(GetFolderPath(folder), subFolder ?? string.Empty, fileName));
        }

        public static bool TryGetFile(StorageFolders folder, string fileName, out string content)
        {
            try
            {
                content = GetFile(folder, fileName);
                return content != null;
            }
            catch (Exception ex)
            {
                LogError(string.Format("Get file failed, file={0}\r\n{1}", fileName, ex));
                content = null;
                return false;
            }
        }

        public static void SaveFile(StorageFolders folder, string fileName, string content, bool isFlush = false)
        {
            WriteFile(GetFilePath(folder, fileName), content, isFlush);
        }

        public static void SaveFile(StorageFolders folder, string subFolder, string fileName, string content, bool isFlush = false)
        {
            WriteFile(Path.Combine(GetFolderPath(folder), subFolder ?? string.Empty, fileName), content, isFlush);
        }

        public static bool TrySaveFile(StorageFolders folder, string fileName, string content, bool isFlush = false)
        {
            try
            {
                SaveFile(folder, fileName, content, isFlush);
                return true;
            }
            catch (Exception ex)
            {
                LogError(string.Format("Save file failed, file={0}\r\n{1}", fileName, ex));
                return false;
            }
        }

        public static void DeleteFile(StorageFolders folder, string fileName)
        {
            RemoveFile(GetFilePath(folder, fileName));
        }

        public static void DeleteFile(StorageFolders folder, string subFolder, string fileName)
        {
            RemoveFile(Path.Combine(GetFolderPath(folder), subFolder ?? string.Empty, fileName));
        }

        /// <summary>
        /// Writes every file saved without flush to disk.
        /// </summary>
        public static void FlushAllFile()
        {
            lock (_lock)
            {
                foreach (var item in _pendingFiles)
                {
                    try
                    {
                        WriteToDisk(item.Key, item.Value);
                    }
                    catch (Exception ex)
                    {
                        LogError(string.Format("Flush file failed, file={0}\r\n{1}", item.Key, ex));
                    }
                }
                _pendingFiles.Clear();
            }
        }

        private static string GetAppFolder(Environment.SpecialFolder root)
        {
            return Path.Combine(Environment.GetFolderPath(root), _companyName, _appName);
        }

        private static string ReadFile(string path)
        {
            lock (_lock)
            {
                string content;
                if (_pendingFiles.TryGetValue(path, out content))
                {
                    return content;
                }
                if (!File.Exists(path))
                {
                    return null;
                }
                return File.ReadAllText(path, Encoding.UTF8);
            }
        }

        private static void WriteFile(string path, string content, bool isFlush)
        {
            if (content == null) throw new ArgumentNullException("content");

            lock (_lock)
            {
                if (isFlush)
                {
                    WriteToDisk(path, content);
                    _pendingFiles.Remove(path);
                }
                else
                {
                    _pendingFiles[path] = content;
                }
            }
        }

        private static void RemoveFile(string path)
        {
            lock (_lock)
            {
                _pendingFiles.Remove(path);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        private static void WriteToDisk(string path, string content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Written to a temporary file first, so a failed write leaves the old file whole.
            string tempPath = path + ".tmp";
            using (var stream = new FileStream(tempPath, FileMode.Create, FileAccess.Write))
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false)))
            {
                writer.Write(content);
                writer.Flush();
                stream.Flush(true);
            }
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            File.Move(tempPath, path);
        }

        private static void LogError(string message)
        {
            if (_logger != null)
            {
                _logger.Error(message, "StorageService", string.Empty, 0);
            }
        }
    }
}
