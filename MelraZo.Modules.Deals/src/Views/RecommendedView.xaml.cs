/*
 * Hosts the recommended page under the export name Deals_Recommended, giving the injected view
 * model the embedded browser and passing it to PageBase.InitializeJsObject before binding it.
 */
using System.ComponentModel.Composition;
using MelraZo.Modules.Deals.ViewModels;

namespace MelraZo.Modules.Deals.Views
{
    /// <summary>
    /// Interaction logic for RecommendedView.xaml
    /// </summary>
    [Export("Deals_Recommended")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class RecommendedView
    {
        public RecommendedView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public RecommendedView(RecommendedViewModel vm)
            : this()
        {
            // This runs after InitializeComponent via this(), so PageBase is already created.
            vm.Browser = PageBase.CefBrowser;
            PageBase.InitializeJsObject(vm, vm);

            DataContext = vm;
        }
    }
}
