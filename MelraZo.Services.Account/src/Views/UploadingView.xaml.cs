/*
 * WPF view made anew for each MEF import; the importing constructor first builds the XAML through
 * the parameterless one, then sets the injected UploadingViewModel as its DataContext.
 */
using System.ComponentModel.Composition;

namespace MelraZo.Services.Account
{
    /// <summary>
    /// Interaction logic for UploadingView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class UploadingView
    {
        public UploadingView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public UploadingView(UploadingViewModel vm)
            : this()
        {
            DataContext = vm;
        }
    }
}
