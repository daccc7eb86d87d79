// Stand-in for the page UninstallSelectionView of the maker's installer library Ixtelin.DalveLioCommon (not shipped).
namespace Ixtelin.DalveLioCommon
{
    public partial class UninstallSelectionView
    {
        public UninstallSelectionView(IUninstallSelectionViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
