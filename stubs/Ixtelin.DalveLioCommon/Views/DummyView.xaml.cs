// Stand-in for the page DummyView of the maker's installer library Ixtelin.DalveLioCommon (not shipped).
namespace Ixtelin.DalveLioCommon
{
    public partial class DummyView
    {
        public DummyView(IDummyViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
