/*
 * WPF view for uploading to Twitter, made anew for each MEF import; the importing constructor
 * first builds the XAML content through the parameterless one, then binds the injected view model.
 */
using System.ComponentModel.Composition;

namespace MelraZo.Services.Account
{
    /// <summary>
    /// Interaction logic for UploadToTwitterView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class UploadToTwitterView
    {
        public UploadToTwitterView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public UploadToTwitterView(UploadToTwitterViewModel vm)
            : this()
        {
            DataContext = vm;
        }
    }
}
