/*
 * Login view exported under its type rather than a name; each import builds a new instance whose
 * data context is the injected StandardPlatformLoginViewModel.
 */
using System.ComponentModel.Composition;
using MelraZo.Modules.Deals.ViewModels;

namespace MelraZo.Modules.Deals.Views
{
    /// <summary>
    /// Interaction logic for StandardPlatformLoginView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StandardPlatformLoginView
    {
        public StandardPlatformLoginView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public StandardPlatformLoginView(StandardPlatformLoginViewModel vm)
            : this()
        {
            DataContext = vm;
        }
    }
}
