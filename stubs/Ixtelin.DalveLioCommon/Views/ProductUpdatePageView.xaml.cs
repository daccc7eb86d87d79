// Stand-in for the page ProductUpdatePageView of the maker's installer library Ixtelin.DalveLioCommon (not shipped).
namespace Ixtelin.DalveLioCommon
{
    public partial class ProductUpdatePageView
    {
        public ProductUpdatePageView(IProductUpdatePageViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
