/*
 * WPF view for uploading to YouTube, made anew for each MEF import; the importing constructor
 * first builds the XAML content through the parameterless one, then binds the injected view model.
 */
using System.ComponentModel.Composition;

namespace MelraZo.Services.Account
{
    /// <summary>
    /// Interaction logic for UploadToYoutubeView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class UploadToYoutubeView
    {
        public UploadToYoutubeView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public UploadToYoutubeView(UploadToYoutubeViewModel vm)
            : this()
        {
            DataContext = vm;
        }
    }
}
