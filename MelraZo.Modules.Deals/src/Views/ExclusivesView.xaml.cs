/*
 * Each import under "Deals_Exclusives" gets a new ExclusivesView wired to its ExclusivesViewModel.
 */
using System.ComponentModel.Composition;
using MelraZo.Modules.Deals.ViewModels;

namespace MelraZo.Modules.Deals.Views
{
    /// <summary>
    /// Interaction logic for ExclusivesView.xaml
    /// </summary>
    [Export("Deals_Exclusives")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ExclusivesView
    {
        public ExclusivesView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public ExclusivesView(ExclusivesViewModel vm)
            : this()
        {
            // The view model is given the page's CefBrowser and then serves as both arguments of
            // PageBase.InitializeJsObject.
            vm.Browser = PageBase.CefBrowser;
            PageBase.InitializeJsObject(vm, vm);

            DataContext = vm;
        }
    }
}
