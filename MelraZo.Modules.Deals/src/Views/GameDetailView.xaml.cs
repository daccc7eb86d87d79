/*
 * Each import under "Deals_GameDetail" gets a new GameDetailView wired to its GameDetailViewModel.
 */
using System.ComponentModel.Composition;
using MelraZo.Modules.Deals.ViewModels;

namespace MelraZo.Modules.Deals.Views
{
    /// <summary>
    /// Interaction logic for GameDetailView.xaml
    /// </summary>
    [Export("Deals_GameDetail")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class GameDetailView
    {
        public GameDetailView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public GameDetailView(GameDetailViewModel vm)
            : this()
        {
            // The view model takes the page's CefBrowser and is passed twice to
            // PageBase.InitializeJsObject before becoming DataContext.
            vm.Browser = PageBase.CefBrowser;
            PageBase.InitializeJsObject(vm, vm);

            DataContext = vm;
        }
    }
}
