using System.ComponentModel.Composition.Hosting;
using System.Linq;
using MelraZo.Services.Account;
using Microsoft.Practices.Prism.Modularity;
using Xunit;

namespace MelraZo.Tests.Account
{
    [Collection("StorageService")]
    public class AccountServiceModuleTests : AccountTestBase
    {
        /// <summary>
        /// The program's MEF container builds the account module from the service parts of 030.
        /// </summary>
        [Fact]
        public void Account_module_is_composed_from_the_account_services()
        {
            var catalog = new TypeCatalog(typeof(AccountServiceModule), typeof(IxtelinCenterService), typeof(IxtelinNotificationService),
                typeof(IxtelinUpdateService), typeof(AccountService), typeof(ActivationService));
            using (var container = new CompositionContainer(catalog))
            {
                var module = container.GetExports<IModule>().Single().Value;

                Assert.IsType<AccountServiceModule>(module);
            }
        }
    }
}
