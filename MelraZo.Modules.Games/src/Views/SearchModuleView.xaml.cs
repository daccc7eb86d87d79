/*
 * Exposes the search module view to MEF as "Games_SearchModule"; NonShared gives every import its
 * own instance, bound to the imported SearchModuleViewModel.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using MelraZo.Modules.Games.ViewModels;

namespace MelraZo.Modules.Games.Views
{
    /// <summary>
    ///     SearchModuleView.xaml 的交互逻辑
    /// </summary>
    [Export("Games_SearchModule")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SearchModuleView : UserControl
    {
        public SearchModuleView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public SearchModuleView(SearchModuleViewModel vm)
            : this()
        {
            // Assigned only after InitializeComponent has run through this(), so the XAML bindings
            // attach to the view model.
            DataContext = vm;
        }
    }
}
