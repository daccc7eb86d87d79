using System;
using System.Threading.Tasks;
using Ixtelin.Common.Storage;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Services.Account;
using Xunit;

namespace MelraZo.Tests.Account
{
    [Collection("StorageService")]
    public class ThirdpartAccountServiceTests : AccountTestBase
    {
        private readonly ThirdpartAccountService _service;

        public ThirdpartAccountServiceTests()
        {
            _service = new ThirdpartAccountService();
        }

        /// <summary>
        /// The streaming-site dialogs store the account exactly like this (Douyu/Panda/Azubu login
        /// windows); the service must read it back and delete it in the same folder.
        /// </summary>
        [Fact]
        public async Task Local_account_saved_by_the_dialog_is_read_and_deleted_by_the_service()
        {
            var account = new ThirdpartAccount { UserName = "Douyu", Platform = ThirdpartPlatforms.Douyu, Rtmp = "rtmp://127.0.0.1/live", StreamKey = "key-1" };
            StorageService.TrySaveFile(StorageFolders.Thirdpart, account.Platform.ToString(), UtilityHelper.Serialize(account), true);

            var read = await _service.GetAccountAsync(ThirdpartPlatforms.Douyu);
            Assert.NotNull(read);
            Assert.Equal(account.Rtmp, read.Rtmp);
            Assert.Equal(account.StreamKey, read.StreamKey);
            Assert.Equal(ThirdpartPlatforms.Douyu, read.Platform);

            await _service.LogoutAsync(ThirdpartPlatforms.Douyu);
            Assert.Null(await _service.GetAccountAsync(ThirdpartPlatforms.Douyu));
            Assert.Null(StorageService.GetFile(StorageFolders.Thirdpart, ThirdpartPlatforms.Douyu.ToString()));
        }

        /// <summary>
        /// The share dialogs' first step: a site not linked yet is linked by the share client's
        /// login for the signed-in user, and counts as logged in until the logout unlinks it.
        /// </summary>
        [Fact]
        public async Task Share_client_login_links_the_site_for_the_signed_in_user()
        {
            var client = new ShareClient(_service);
            client.Init(ThirdpartPlatforms.Imgur);
            await SignedIn(async () =>
            {
                Assert.False(await client.IsLogin());
                Assert.True(await client.Login());
                Assert.True(await client.IsLogin());
                await _service.LogoutAsync(ThirdpartPlatforms.Imgur);
                Assert.False(await client.IsLogin());
            });
        }

        /// <summary>
        /// Two sites linked at the same time: each login gets its own site's account, not the
        /// other's, however the two connects overlap.
        /// </summary>
        [Fact]
        public async Task Logins_for_two_sites_at_once_each_get_their_own_account()
        {
            await SignedIn(async () =>
            {
                for (var i = 0; i < 50; i++)
                {
                    var imgur = Task.Run(() => _service.LoginAsync(ThirdpartPlatforms.Imgur));
                    var twitter = Task.Run(() => _service.LoginAsync(ThirdpartPlatforms.Twitter));
                    Assert.Equal(ThirdpartPlatforms.Imgur, (await imgur).Platform);
                    Assert.Equal(ThirdpartPlatforms.Twitter, (await twitter).Platform);
                    await _service.LogoutAsync(ThirdpartPlatforms.Imgur);
                    await _service.LogoutAsync(ThirdpartPlatforms.Twitter);
                }
            });
        }

        /// <summary>
        /// With nobody signed in the account manager refuses the connect: the login fails and
        /// leaves the next login free to start; no call waits forever.
        /// </summary>
        [Fact]
        public async Task Failed_connect_fails_the_login_and_the_next_login_still_runs()
        {
            foreach (var platform in new[] { ThirdpartPlatforms.Twitter, ThirdpartPlatforms.Imgur, ThirdpartPlatforms.Twitter })
            {
                var login = _service.LoginAsync(platform);
                var finished = await Task.WhenAny(login, Task.Delay(TimeSpan.FromSeconds(10)));
                Assert.Same(login, finished);
                await Assert.ThrowsAnyAsync<Exception>(() => login);
            }
        }

        private static async Task SignedIn(Func<Task> body)
        {
            var accounts = new AccountService(new ActivationService());
            await accounts.LoginAsync(null, null, true);
            try
            {
                await body();
            }
            finally
            {
                await accounts.LogoutAsync();
                accounts.Dispose();
            }
        }
    }
}
