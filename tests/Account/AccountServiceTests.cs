/*
 * Checks AccountService in its Outside mode. One test follows a login and a logout through the
 * events the service publishes and the shared account path; the other stores two settings in one
 * folder and looks one of them up by name.
 */
using System.Threading.Tasks;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Interfaces.Account.Event;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Services.Account;
using Xunit;

namespace MelraZo.Tests.Account
{
    /// <summary>
    /// xUnit runs no two tests of one collection in parallel, so tests that change the static
    /// StorageService and CommonPaths state do not interleave.
    /// </summary>
    [Collection("StorageService")]
    public class AccountServiceTests : AccountTestBase
    {
        /// <summary>
        /// The program logs in only in this mode, through the account manager, and logs out the same way.
        /// </summary>
        [Fact]
        public async Task Login_and_logout_go_through_the_account_manager()
        {
            var service = new AccountService(new ActivationService());
            User loggedIn = null;
            User loggedOut = null;
            // Each handler keeps the user its event carried, so the asserts can check that the
            // event sends the very object GetCurrentUser returns.
            EventService.GetEvent<UserLoggedInEvent>().Subscribe(u => loggedIn = u);
            EventService.GetEvent<UserLoggedOutEvent>().Subscribe(u => loggedOut = u);

            Assert.Equal(AccountServiceModes.Outside, service.GetServiceMode());
            await service.LoginAsync(null, null, true);

            var user = service.GetCurrentUser();
            Assert.NotNull(user);
            Assert.Same(user, loggedIn);
            Assert.True(user.IsTokenAvailable);
            Assert.Equal(user.Account, CommonPaths.CurrentUserAccount);

            await service.LogoutAsync();
            Assert.Same(user, loggedOut);
            Assert.True(string.IsNullOrEmpty(CommonPaths.CurrentUserAccount));
        }

        /// <summary>
        /// A setting's header is looked up by its name, not just by its folder.
        /// </summary>
        [Fact]
        public async Task Setting_header_is_the_one_named()
        {
            var service = new AccountService(new ActivationService());
            // A fresh folder name keeps settings from other runs out of the lookup.
            string folder = "Test_" + System.Guid.NewGuid().ToString("N");
            await service.SetUserSettingAsync(new UserSetting(folder, "First", 1));
            await service.SetUserSettingAsync(new UserSetting(folder, "Second", 2));

            // With two headers in one folder, a lookup by folder alone could return "First"; the
            // name "Second" and the value 2 show the named one came back.
            var header = await service.GetUserSettingHeaderAsync(folder, "Second", UserSettingSources.Local);

            Assert.Equal("Second", header.Name);
            Assert.Equal(2, (await service.GetUserSettingAsync(header)).IntValue);
        }
    }
}
