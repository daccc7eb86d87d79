// Stand-in for the page FinishedInstallationView of the maker's installer library Ixtelin.DalveLioCommon (not shipped).
namespace Ixtelin.DalveLioCommon
{
    public partial class FinishedInstallationView
    {
        public FinishedInstallationView(IFinishedInstallationViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
