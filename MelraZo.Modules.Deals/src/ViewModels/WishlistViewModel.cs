/*
 * Page view model for the wishlist. MEF builds a new instance per import, hands the account, deals
 * and IxtelinCenter services to the base page model, and points it at the wishlist path from the
 * module settings.
 */
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Deals.Events;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Modules.Deals.JsInteractions;
using MelraZo.Modules.Deals.Properties;
using MelraZo.Toolkit;
using MelraZo.Toolkit.Controls;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Interactivity;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace MelraZo.Modules.Deals.ViewModels
{
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class WishlistViewModel : PageBaseViewModel, INavigationAware, IRegionMemberLifetime
    {
        [ImportingConstructor]
        public WishlistViewModel(IAccountService accountService, IDealsService dealsService, IIxtelinCenterService ixtelinCenterService)
            : base(accountService, dealsService, ixtelinCenterService)
        {
            // PagePath is read from Settings.Default at construction, so a changed setting affects
            // only instances created afterwards.
            PagePath = Settings.Default.WishlistPath;
        }
    }
}
