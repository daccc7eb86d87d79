/*
 * Each import under "Deals_Featured" gets a fresh FeaturedView wired to its FeaturedViewModel.
 */
using System.ComponentModel.Composition;
using MelraZo.Modules.Deals.ViewModels;

namespace MelraZo.Modules.Deals.Views
{
    /// <summary>
    /// Interaction logic for FeaturedView.xaml
    /// </summary>
    [Export("Deals_Featured")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FeaturedView
    {
        public FeaturedView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public FeaturedView(FeaturedViewModel vm)
            : this()
        {
            // The browser goes to the view model first, then the view model fills both arguments
            // of PageBase.InitializeJsObject.
            vm.Browser = PageBase.CefBrowser;
            PageBase.InitializeJsObject(vm, vm);

            DataContext = vm;
        }
    }
}
