// Stand-in for the page FailedInstallationView of the maker's installer library Ixtelin.DalveLioCommon (not shipped).
namespace Ixtelin.DalveLioCommon
{
    public partial class FailedInstallationView
    {
        public FailedInstallationView(IFailedInstallationViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
