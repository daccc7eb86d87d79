/*
 * Exported as Deals_SearchCard; each import creates a new view whose data context is the injected
 * SearchCardViewModel, with no further setup.
 */
using System.ComponentModel.Composition;
using MelraZo.Modules.Deals.ViewModels;

namespace MelraZo.Modules.Deals.Views
{
    /// <summary>
    /// Interaction logic for SearchCardView.xaml
    /// </summary>
    [Export("Deals_SearchCard")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SearchCardView
    {
        public SearchCardView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public SearchCardView(SearchCardViewModel vm)
            : this()
        {
            DataContext = vm;
        }
    }
}
