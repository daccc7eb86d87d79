/*
 * Carries the capture engine's share requests to the account service's share clients: the sign-in
 * check, sign-in, sign-out and text share. Every public method goes through UseClient. UseClient
 * creates a client, initializes it for the mapped platform, runs one call and disposes the client.
 * No client state is kept between calls.
 */
using Ixtelin.GameCaster.Common.InputInterface;
using Ixtelin.GameCaster.Common.Models;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Model;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace MelraZo.Services.Gamecaster
{
    /// <summary>
    /// The capture engine's share contract over the account service's share clients: each call
    /// takes a new client for the platform. A failure is logged and answered with false.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ShareServiceForSDK : Ixtelin.GameCaster.Common.InputInterface.IShareService
    {
        private ExportFactory<IShareClient> _shareClientFactory;

        [ImportingConstructor]
        public ShareServiceForSDK(ExportFactory<IShareClient> shareClientFactory)
        {
            _shareClientFactory = shareClientFactory;
        }

        public Task<bool> IsLogin(SharePlatform platform)
        {
            return UseClient(platform, client => client.IsLogin());
        }

        public Task<bool> Login(SharePlatform platform)
        {
            return UseClient(platform, client => client.Login());
        }

        public Task<bool> Logout(SharePlatform platform)
        {
            return UseClient(platform, client => client.Logout());
        }

        /// <summary>
        /// The client shares one text, so the title goes first and the description after it.
        /// </summary>
        public Task<bool> ShareText(string title, string desc, SharePlatform platform)
        {
            // Example: title "Hi" and desc "clip" give "Hi clip". An empty title gives desc alone.
            // When both are null or empty, desc is passed on as it is.
            var text = string.IsNullOrEmpty(title) ? desc : string.IsNullOrEmpty(desc) ? title : $"{title} {desc}";
            return UseClient(platform, client => client.ShareText(text));
        }

        private async Task<bool> UseClient(SharePlatform platform, Func<IShareClient, Task<bool>> action)
        {
            try
            {
                // The await sits inside the using, so the export is disposed only after the
                // client's task has finished.
                using (var export = _shareClientFactory.CreateExport())
                {
                    var client = export.Value;
                    // Init must run before the action. An unmapped platform is sent as Unknown.
                    client.Init(ConvertPlatform(platform));
                    return await action(client);
                }
            }
            catch (Exception ex)
            {
                // This catch covers failures in creating the export, in Init and in the awaited
                // call alike.
                LogService.Warn($"ShareServiceForSDK {platform} ex:{ex}");
                return false;
            }
        }

        private static ThirdpartPlatforms ConvertPlatform(SharePlatform platform)
        {
            switch (platform)
            {
                case SharePlatform.Facebook:
                    return ThirdpartPlatforms.Facebook;
                case SharePlatform.Youtube:
                    return ThirdpartPlatforms.YouTube;
                case SharePlatform.Twitter:
                    return ThirdpartPlatforms.Twitter;
                // Any SharePlatform value other than Facebook, Youtube and Twitter lands here.
                default:
                    return ThirdpartPlatforms.Unknown;
            }
        }
    }
}
