// Stand-in for the page ProductInitializationView of the maker's installer library Ixtelin.DalveLioCommon (not shipped).
namespace Ixtelin.DalveLioCommon
{
    public partial class ProductInitializationView
    {
        public ProductInitializationView(IProductInitializationViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
