/*
 * Hosts the wishlist page under the export name Deals_Wishlist, giving the injected view model the
 * embedded browser and passing it to PageBase.InitializeJsObject before binding it.
 */
using System.ComponentModel.Composition;
using MelraZo.Modules.Deals.ViewModels;

namespace MelraZo.Modules.Deals.Views
{
    /// <summary>
    /// Interaction logic for WishlistView.xaml
    /// </summary>
    [Export("Deals_Wishlist")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class WishlistView
    {
        public WishlistView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public WishlistView(WishlistViewModel vm)
            : this()
        {
            // This runs after InitializeComponent via this(), so PageBase is already created.
            vm.Browser = PageBase.CefBrowser;
            PageBase.InitializeJsObject(vm, vm);

            DataContext = vm;
        }
    }
}
