/*
 * A page view, exported through MEF as a non-shared part. It gives its view model PageBase's
 * CefBrowser and passes the view model as both arguments to PageBase.InitializeJsObject. Only then
 * does it set the view model as DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using MelraZo.Modules.Deals.ViewModels;

namespace MelraZo.Modules.Deals.Views
{
    /// <summary>
    /// Interaction logic for GeneralPageView.xaml
    /// </summary>
    [Export("Deals_GeneralPage")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class GeneralPageView : UserControl
    {
        public GeneralPageView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public GeneralPageView(GeneralPageViewModel vm)
            : this()
        {
            vm.Browser = PageBase.CefBrowser;
            PageBase.InitializeJsObject(vm, vm);
            DataContext = vm;
        }
    }
}
