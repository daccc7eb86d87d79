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
        /// A connect that the account manager refuses (or cannot start) fails the login and
        /// leaves the next login free to start: no call waits forever.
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
    }
}
