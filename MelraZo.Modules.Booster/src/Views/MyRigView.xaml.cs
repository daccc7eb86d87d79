/*
 * MEF builds this view through the importing constructor, which runs InitializeComponent by
 * chaining to the parameterless constructor and then sets the injected view model as DataContext.
 * Each import gets a new instance.
 */
using MelraZo.Modules.Booster.ViewModels;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace MelraZo.Modules.Booster.Views
{
    /// <summary>
    /// MyRigView.xaml 的交互逻辑
    /// </summary>
    [Export("Booster_MyRIG"), PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MyRigView : UserControl
    {
        public MyRigView()
        {
            InitializeComponent();

        }

        [ImportingConstructor]
        public MyRigView(MyRigViewModel vm)
            : this()
        {
            this.DataContext = vm;

        }

    }
}
