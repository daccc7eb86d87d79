/*
 * MEF exports a fresh search card view per import under "Games_SearchCard", with its injected view
 * model as DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using MelraZo.Modules.Games.ViewModels;

namespace MelraZo.Modules.Games.Views
{
    /// <summary>
    ///     SearchCardView.xaml 的交互逻辑
    /// </summary>
    [Export("Games_SearchCard")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SearchCardView : UserControl
    {
        public SearchCardView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF builds the view through this constructor; chaining to this() loads the XAML before
        /// DataContext is set.
        /// </summary>
        [ImportingConstructor]
        public SearchCardView(SearchCardViewModel vm)
            : this()
        {
            DataContext = vm;
        }
    }
}
