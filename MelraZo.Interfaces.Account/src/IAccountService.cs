/*
 * Contract for the account service. It exposes getters for the current user, language, theme and
 * service mode. It also covers login, logout and token refresh, daily-active counting, and account
 * creation with profile and password changes. Per-folder user settings can be listed, read and
 * saved, and synchronized, with UserSettingSources choosing local, server or the most recent copy.
 * Feedback sending is part of the same contract.
 */
using MelraZo.Common.Common;
using MelraZo.Interfaces.Account.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelraZo.Interfaces.Account
{
    public interface IAccountService
    {
        #region 属性

        User GetCurrentUser();

        string GetServiceLanguage();
        void SetServiceLanguage(string languageTag);

        ThemeNames GetUITheme();

        AccountServiceModes GetServiceMode();

        #endregion

        #region 方法

        Task LoginAsync(string account, string password, bool stayLoggedIn);

        Task<bool> VerifyTos();

        Task LogoutAsync();

        Task RefreshTokenAsync();

        void StartCountDAU();

        void StopCountDAU();

        Task CreateNewAccountAsync(string account, string password);
        Task ModifyUserProfileAsync(UserProfile userInfo);
        Task ModifyPasswordAsync(string oldPassword, string newPassword);

        Task SetUIThemeAsync(ThemeNames theme);

        Task<List<UserSettingHeader>> GetUserSettingHeadersAsync(string folder);
        Task<UserSettingHeader> GetUserSettingHeaderAsync(string folder, string name, UserSettingSources source);
        Task<UserSetting> GetUserSettingAsync(UserSettingHeader header);
        Task<UserSetting> GetUserSettingAsync(string folder, string name);
        Task<UserSetting> GetUserSettingAsync(string folder, string name, UserSettingSources source);
        Task<bool> SetUserSettingAsync(UserSetting setting, UserSettingSavePolicies savePolicy);
        Task<bool> SetUserSettingAsync(UserSetting setting);
        Task CancelSyncUserSettingAsync();
        Task<bool> SyncUserSettingAsync(IEnumerable<string> folders, UserSettingSources conflictPolicy);
        Task<bool> SyncUserSettingAsync(string folder);
        Task<bool> SyncUserSettingAsync();

        Task SendUserFeedbackAsync(UserFeedback feedback);

        /// <summary>
        /// Dispose is a plain member here, not inherited from IDisposable, so callers must call it
        /// explicitly; a using statement will not accept an IAccountService.
        /// </summary>
        void Dispose();
        #endregion
    }
}
