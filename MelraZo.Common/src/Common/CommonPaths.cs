using System;
using System.IO;
using Ixtelin.Common.Storage;

namespace MelraZo.Common.Common
{
    /// <summary>
    /// Paths of the folders and files the modules share. The data folders lie under
    /// StorageService's folders; the user folders under the account in CurrentUserAccount. Folders
    /// are not created here.
    /// </summary>
    public static class CommonPaths
    {
        /// <summary>
        /// The account of the logged-in user; empty when nobody is logged in.
        /// </summary>
        public static string CurrentUserAccount { get; set; }

        /// <summary>
        /// The id of the logged-in user.
        /// </summary>
        public static string CurrentUserID { get; set; }

        /// <summary>
        /// The default configuration files that ship with the program.
        /// </summary>
        public static string ConfigDirectory
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config"); }
        }

        /// <summary>
        /// The logged-in user's copy of the configuration files (StorageFolders.ConfigFolder of
        /// that user).
        /// </summary>
        public static string CurrentUserConfigDirectory
        {
            get { return Path.Combine(CurrentUserDirectory, "Config"); }
        }

        public static string CefCache
        {
            get { return Path.Combine(StorageService.GetFolderPath(StorageFolders.ApplicationData), "CefCache"); }
        }

        /// <summary>
        /// Game covers fetched for everybody.
        /// </summary>
        public static string DefaultGameCoverDirectory
        {
            get { return Path.Combine(StorageService.GetFolderPath(StorageFolders.ApplicationData), "GameCovers"); }
        }

        /// <summary>
        /// Game covers the logged-in user chose.
        /// </summary>
        public static string CustomGameCoverDirectory
        {
            get { return Path.Combine(CurrentUserDirectory, "GameCovers"); }
        }

        /// <summary>
        /// Tracking data waiting to be sent.
        /// </summary>
        public static string S3AvroCacheFolderPath
        {
            get { return Path.Combine(StorageService.GetFolderPath(StorageFolders.ApplicationData), "S3Avro"); }
        }

        /// <summary>
        /// The licence verification file; read before login, so it names no user (the record
        /// carries its user).
        /// </summary>
        public static string VerificationFilePath
        {
            get { return Path.Combine(StorageService.GetFolderPath(StorageFolders.ApplicationData), "Verification.dat"); }
        }

        /// <summary>
        /// The second copy of the licence verification file, in the roaming folder.
        /// </summary>
        public static string _VerificationFilePath
        {
            get { return Path.Combine(StorageService.GetFolderPath(StorageFolders.Roaming), "Verification.dat"); }
        }

        private static string CurrentUserDirectory
        {
            get { return Path.Combine(StorageService.GetFolderPath(StorageFolders.ApplicationData), "Users", CurrentUserAccount ?? string.Empty); }
        }
    }
}
