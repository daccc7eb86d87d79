/*
 * Each import creates a new ZsliverRewardInfoView under "ZsliverRewardInfo", whose only logic is
 * taking the injected view model as DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using MelraZo.Modules.Games.ViewModels;

namespace MelraZo.Modules.Games.Views
{
    /// <summary>
    /// In-app notice of the ZSilver claimed today.
    /// </summary>
    [Export("ZsliverRewardInfo")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ZsliverRewardInfoView : UserControl
    {
        public ZsliverRewardInfoView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public ZsliverRewardInfoView(ZsliverRewardInfoViewModel vm)
            : this()
        {
            DataContext = vm;
        }
    }
}
