/*
 * Hosts the all-games page under the export name Deals_AllGames, giving the injected view model
 * the embedded browser and passing it to PageBase.InitializeJsObject before binding it.
 */
using System.ComponentModel.Composition;
using MelraZo.Modules.Deals.ViewModels;

namespace MelraZo.Modules.Deals.Views
{
    /// <summary>
    /// Interaction logic for AllGamesView.xaml
    /// </summary>
    [Export("Deals_AllGames")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AllGamesView
    {
        public AllGamesView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public AllGamesView(AllGamesViewModel vm)
            : this()
        {
            // This runs after InitializeComponent via this(), so the XAML-created PageBase already
            // exists.
            vm.Browser = PageBase.CefBrowser;
            PageBase.InitializeJsObject(vm, vm);

            DataContext = vm;
        }
    }
}
