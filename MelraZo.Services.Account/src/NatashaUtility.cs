/*
 * One-way and two-way mappings between the account manager SDK's types and the account interface
 * models. Enums are mapped in three ways: switches with a fallback, casts that rely on shared
 * numeric values, and parsing of member names. The language table serves both directions.
 */
using System;
using System.Collections.Generic;
using Ixtelin.AccountManager;
using Ixtelin.AccountManager.ConnectedAccounts;
using Ixtelin.ActionService;
using MelraZo.Common.Common;
using MelraZo.Interfaces.Account.Model;
using SdkProfile = Ixtelin.AccountManager.UserProfile;
using UserProfile = MelraZo.Interfaces.Account.Model.UserProfile;

namespace MelraZo.Services.Account
{
    /// <summary>
    /// Conversions between the account manager's types and the account interfaces' models.
    /// </summary>
    public static class NatashaUtility
    {
        /// <summary>
        /// Used in both directions: a language missing here maps to LanguageTags.system, and a tag
        /// missing here maps to Languages.System.
        /// </summary>
        private static readonly Dictionary<Languages, string> languageTags = new Dictionary<Languages, string>
        {
            { Languages.English, "en" },
            { Languages.German, "de" },
            { Languages.Spanish, "es" },
            { Languages.French, "fr" },
            { Languages.Japanese, "ja" },
            { Languages.Korean, "ko" },
            { Languages.Portuguese, "pt" },
            { Languages.Russian, "ru" },
            { Languages.ChineseTraditional, "zh-cht" },
            { Languages.ChineseSimplified, "zh-cn" },
        };

        public static User ToUser(IxtelinUser user)
        {
            // Only UserOnlineState.Online becomes Online_Connected; every other state becomes
            // Offline.
            return new User
            {
                ID = user.UUID,
                Account = user.LoginID,
                Token = user.Token,
                OnlineState = user.OnlineState == UserOnlineState.Online ? UserOnlineStates.Online_Connected : UserOnlineStates.Offline,
            };
        }

        /// <summary>
        /// The avatar is not copied; callers set it from the account manager's profile.
        /// </summary>
        public static UserProfile ToProfile(SdkProfile profile)
        {
            // Gender is cast through int, which holds only while both gender enums give the same
            // numbers to the same values.
            return new UserProfile
            {
                Email = profile.Email,
                FirstName = profile.FirstName,
                LastName = profile.LastName,
                NickName = profile.NickName,
                Gender = (UserGender)(int)profile.Gender,
                Language = profile.Language,
                Country = profile.Country,
                City = profile.City,
                AboutMe = profile.AboutMe,
                BirthDay = profile.BirthDay,
            };
        }

        /// <summary>
        /// Copies the fields the caller filled in onto the account manager's profile; fields left
        /// empty keep the profile's values.
        /// </summary>
        public static void ToIxtelinProfile(SdkProfile profile, UserProfile userInfo)
        {
            // Only null means unset: an empty string is copied and blanks the profile field.
            if (userInfo.Email != null) profile.Email = userInfo.Email;
            if (userInfo.Avatar != null) profile.Avatar = userInfo.Avatar;
            if (userInfo.FirstName != null) profile.FirstName = userInfo.FirstName;
            if (userInfo.LastName != null) profile.LastName = userInfo.LastName;
            if (userInfo.NickName != null) profile.NickName = userInfo.NickName;
            // Gender has no unset value, so it always overwrites the profile's gender.
            profile.Gender = (Gender)(int)userInfo.Gender;
            if (userInfo.Language != null) profile.Language = userInfo.Language;
            if (userInfo.Country != null) profile.Country = userInfo.Country;
            if (userInfo.City != null) profile.City = userInfo.City;
            if (userInfo.AboutMe != null) profile.AboutMe = userInfo.AboutMe;
            // A default DateTime means no birthday, so the profile's value is kept.
            if (userInfo.BirthDay != default(DateTime)) profile.BirthDay = userInfo.BirthDay;
        }

        public static string ToLanguageTag(Languages language)
        {
            string tag;
            // For example, Languages.Korean gives "ko", while a language without an entry, such as
            // Languages.System, gives LanguageTags.system.
            return languageTags.TryGetValue(language, out tag) ? tag : LanguageTags.system;
        }

        public static Languages ToLanguages(string languageTag)
        {
            foreach (var pair in languageTags)
            {
                // This is a case-insensitive exact match, so "ZH-CN" gives ChineseSimplified. "zh"
                // or null finds nothing and falls back to Languages.System.
                if (string.Equals(pair.Value, languageTag, StringComparison.InvariantCultureIgnoreCase))
                {
                    return pair.Key;
                }
            }
            return Languages.System;
        }

        public static SettingSource ToSettingSouce(UserSettingSources source)
        {
            switch (source)
            {
                case UserSettingSources.Local:
                    return SettingSource.Local;
                case UserSettingSources.MostRecent:
                    return SettingSource.MostRecent;
                case UserSettingSources.Shared:
                    return SettingSource.Shared;
                case UserSettingSources.Application:
                    return SettingSource.Application;
                // Server, and any value without its own case, maps to SettingSource.Server.
                default:
                    return SettingSource.Server;
            }
        }

        public static SettingSaveType ToSettingType(UserSettingSavePolicies savePolicy)
        {
            switch (savePolicy)
            {
                case UserSettingSavePolicies.Local:
                    return SettingSaveType.Local;
                case UserSettingSavePolicies.ServerAsync:
                    return SettingSaveType.ServerAsync;
                case UserSettingSavePolicies.Shared:
                    return SettingSaveType.Shared;
                case UserSettingSavePolicies.Application:
                    return SettingSaveType.Application;
                // Server, and any value without its own case, maps to SettingSaveType.Server.
                default:
                    return SettingSaveType.Server;
            }
        }

        public static UserSettingHeader ToSettingHeader(SettingDefinition definition)
        {
            // The definition's Path becomes the header's Folder.
            return new UserSettingHeader { Folder = definition.Path, Name = definition.Name, Timestamp = definition.Timestamp };
        }

        public static UserSetting ToUserSetting(RzSetting setting, UserSettingHeader header)
        {
            // All value fields are copied whatever the encoding; IsBinary only chooses the
            // Encoding label.
            return new UserSetting
            {
                Header = header,
                Encoding = setting.IsBinary ? UserSettingEncoding.Binary : UserSettingEncoding.Text,
                BoolValue = setting.BoolValue,
                IntValue = setting.IntValue,
                StringValue = setting.StringValue,
                BytesValue = setting.BinaryValue,
            };
        }

        public static RzSetting ToRzSetting(UserSetting setting)
        {
            // IsBinary comes from BytesValue being non-null, not from the Encoding field, so a
            // Text setting that carries bytes goes out as binary.
            return new RzSetting(setting.Header.Folder, setting.Header.Name)
            {
                IsBinary = setting.BytesValue != null,
                BoolValue = setting.BoolValue,
                IntValue = setting.IntValue,
                StringValue = setting.StringValue,
                BinaryValue = setting.BytesValue,
            };
        }

        public static FeedbackData ToFeedbackData(UserFeedback feedback)
        {
            // The category is passed as its enum's numeric value.
            return new FeedbackData
            {
                Category = (int)feedback.Category,
                Title = feedback.Title,
                Description = feedback.Description,
                IncludeLogs = feedback.IsIncludeLogs,
                SupplementalData = feedback.SupplementalData,
                SupplementalFiles = feedback.SupplementalFiles,
            };
        }

        public static ConnectedAccount ToPlatform(ThirdpartPlatforms platform)
        {
            ConnectedAccount account;
            // Maps by member name, case-sensitively. A platform converts only when
            // ConnectedAccount has a member with the same name, and otherwise becomes Unknown. A
            // value with no named member prints as digits, which TryParse reads as that number.
            return Enum.TryParse(platform.ToString(), out account) ? account : ConnectedAccount.Unknown;
        }

        public static ThirdpartPlatforms ToPlatform(ConnectedAccount account)
        {
            ThirdpartPlatforms platform;
            // The same name-based mapping in reverse, falling back to ThirdpartPlatforms.Unknown.
            return Enum.TryParse(account.ToString(), out platform) ? platform : ThirdpartPlatforms.Unknown;
        }

        public static ThirdpartAccount ToThirdpartAccount(ConnectedAccountCredentials credentials)
        {
            // The platform goes through the name-based ToPlatform, and the token and client fields
            // are copied as they are.
            return new ThirdpartAccount
            {
                Platform = ToPlatform(credentials.Account),
                AccessToken = credentials.AccessToken,
                AccessTokenSecret = credentials.AccessTokenSecret,
                RefreshToken = credentials.RefreshToken,
                UserName = credentials.UserName,
                UserID = credentials.UserID,
                ClientKey = credentials.ClientKey,
                ClientSecret = credentials.ClientSecret,
            };
        }
    }
}
