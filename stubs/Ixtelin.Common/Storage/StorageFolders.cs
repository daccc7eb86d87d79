// Stand-in for Ixtelin.Common.Storage.StorageFolders of the maker's Ixtelin.Common library.
namespace Ixtelin.Common.Storage
{
    /// <summary>
    /// The folders StorageService keeps files in. The first group lies under the application's
    /// folders; the second under the folder of the account set by StorageService.SetUserAccount.
    /// </summary>
    public enum StorageFolders
    {
        /// <summary>Local application data: %LOCALAPPDATA%\Company\App</summary>
        ApplicationData,
        /// <summary>Roaming application data: %APPDATA%\Company\App</summary>
        Roaming,
        /// <summary>Data shared by all users: %PROGRAMDATA%\Company\App</summary>
        Common,
        /// <summary>ApplicationData\Settings</summary>
        Settings,
        /// <summary>ApplicationData\Cache</summary>
        Cache,
        /// <summary>ApplicationData\Data</summary>
        Data,
        /// <summary>Roaming\Thirdpart</summary>
        Thirdpart,

        /// <summary>The current user's folder: ApplicationData\Users\Account</summary>
        CortexFolder,
        /// <summary>CortexFolder\Data</summary>
        UserData,
        /// <summary>CortexFolder\Config</summary>
        ConfigFolder,
        /// <summary>CortexFolder\Cache</summary>
        CacheFolder,
    }
}
