// Stand-in for the page ProductInfoView of the maker's installer library Ixtelin.DalveLioCommon (not shipped).
namespace Ixtelin.DalveLioCommon
{
    public partial class ProductInfoView
    {
        public ProductInfoView(IProductInfoViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
