// Stand-in for the maker's account manager SDK: the data types its client hands out.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Ixtelin.AccountManager
{
    public enum LoginResult
    {
        Succeed,
        UnofficialUser,
        Success,
        Failed,
    }

    public enum LogoutReason
    {
        UserRequest,
    }

    public enum UserOnlineState
    {
        Online,
    }

    public enum UiTheme
    {
        Day,
        Night,
    }

    public enum Languages
    {
        System,
        English,
        German,
        Spanish,
        French,
        Japanese,
        Korean,
        Portuguese,
        Russian,
        ChineseTraditional,
        ChineseSimplified,
    }

    public enum Gender
    {
        Male,
        Female,
        Unspecified,
    }

    public enum ConnectedAccount
    {
        Unknown,
        Facebook,
        Twitter,
        YouTube,
        Twitch,
        Hitbox,
        Steam,
        Imgur,
        YouNow,
        MyCamSolo,
        MyCamDuo,
        Battlenet,
    }

    public enum SettingSource
    {
        Local,
        Server,
        MostRecent,
        Shared,
        Application,
    }

    public enum SettingSaveType
    {
        Local,
        Server,
        ServerAsync,
        Shared,
        Application,
    }

    public enum SaveResult
    {
        Success,
        Fail,
    }

    public enum ReadResult
    {
        Success,
        NotFound,
    }

    public enum SyncStatus
    {
        Ok,
        UnknownError,
    }

    public class IxtelinUser
    {
        /// <summary>
        /// Token value of a user that signed in while the account server could not be reached.
        /// </summary>
        public const string OFFLINE_TOKEN = "OFFLINE";

        public string UUID { get; set; }
        public string LoginID { get; set; }
        public string Token { get; set; }
        public UserOnlineState OnlineState { get; set; }
    }

    public class UserProfile
    {
        public string Email { get; set; }
        public Bitmap Avatar { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string NickName { get; set; }
        public Gender Gender { get; set; }
        public string Language { get; set; }
        public string Country { get; set; }
        public string City { get; set; }
        public string AboutMe { get; set; }
        public DateTime BirthDay { get; set; }
    }

    public class UILanguage
    {
        public Languages Language { get; set; }
    }

    public class RzSetting
    {
        public RzSetting(string path, string name)
        {
            Path = path;
            Name = name;
        }

        public string Path { get; private set; }
        public string Name { get; private set; }
        public bool IsBinary { get; set; }
        public bool? BoolValue { get; set; }
        public int? IntValue { get; set; }
        public string StringValue { get; set; }
        public byte[] BinaryValue { get; set; }
    }

    public class SettingDefinition
    {
        public SettingDefinition(string path, string name, DateTime timestamp)
        {
            Path = path;
            Name = name;
            Timestamp = timestamp;
        }

        public string Path { get; private set; }
        public string Name { get; private set; }
        public DateTime Timestamp { get; private set; }
    }

    public class SettingReadResult
    {
        public bool Success { get; set; }
        public ReadResult ResultLocal { get; set; }
        public ReadResult ResultServer { get; set; }
        public RzSetting Setting { get; set; }
    }

    public class DataSyncItem
    {
        public enum SyncAction
        {
            Conflicted,
        }

        public string Path { get; set; }
        public string Name { get; set; }
        public SyncAction Action { get; set; }
    }

    public class LoginEventArgs : EventArgs
    {
        public LoginResult Result { get; set; }
        public IxtelinUser User { get; set; }
    }

    public class LogoutEventArgs : EventArgs
    {
        public LogoutReason Reason { get; set; }
    }

    public class UserProfileUpdatedEventArgs : EventArgs
    {
        public UserProfile Profile { get; set; }
    }

    public class UILanguageChangedEventArgs : EventArgs
    {
        public UILanguage NewLanguage { get; set; }
    }

    public class SettingChangedEventArgs : EventArgs
    {
        public RzSetting Setting { get; set; }
    }

    public class UIThemeChangedEventArgs : EventArgs
    {
        public UiTheme NewTheme { get; set; }
    }

    public class SyncProgressEventArgs : EventArgs
    {
        public DataSyncItem CurrentItem { get; set; }
    }
}
