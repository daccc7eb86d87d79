// Stand-in for the page NetworkErrorView of the maker's installer library Ixtelin.DalveLioCommon (not shipped).
namespace Ixtelin.DalveLioCommon
{
    public partial class NetworkErrorView
    {
        public NetworkErrorView(INetworkErrorViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
