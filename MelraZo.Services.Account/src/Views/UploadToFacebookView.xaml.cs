/*
 * WPF view for uploading to Facebook, made anew for each MEF import; the importing constructor
 * first builds the XAML content through the parameterless one, then binds the injected view model.
 */
using System.ComponentModel.Composition;

namespace MelraZo.Services.Account
{
    /// <summary>
    /// Interaction logic for UploadToFacebookView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class UploadToFacebookView
    {
        public UploadToFacebookView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public UploadToFacebookView(UploadToFacebookViewModel vm)
            : this()
        {
            DataContext = vm;
        }
    }
}
