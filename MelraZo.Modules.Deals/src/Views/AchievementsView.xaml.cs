/*
 * Each import gets a new AchievementsView under the "Rewards_Achievements" contract, bound to its
 * own AchievementsViewModel.
 */
using System.ComponentModel.Composition;
using MelraZo.Modules.Deals.ViewModels;

namespace MelraZo.Modules.Deals.Views
{
    /// <summary>
    /// Interaction logic for AchievementsView.xaml
    /// </summary>
    [Export("Rewards_Achievements")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AchievementsView
    {
        public AchievementsView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public AchievementsView(AchievementsViewModel vm)
            : this()
        {
            // The view model gets the page's CefBrowser and is passed as both arguments to
            // PageBase.InitializeJsObject before it becomes the DataContext.
            vm.Browser = PageBase.CefBrowser;
            PageBase.InitializeJsObject(vm, vm);

            DataContext = vm;
        }
    }
}
