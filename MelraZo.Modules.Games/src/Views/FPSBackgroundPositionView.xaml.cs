/*
 * The view lends the view model a setter for the image through InitUI and reads that image back
 * when the dialog closes.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using MelraZo.Modules.Games.ViewModels;

namespace MelraZo.Modules.Games.Views
{
    /// <summary>
    /// Shows the picked FPS chart background and hands it back (OK) or drops it (Cancel).
    /// </summary>
    [Export("Games_FPSBackgroundPosition")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FPSBackgroundPositionView : UserControl
    {
        private FPSBackgroundPositionViewModel vm;

        public FPSBackgroundPositionView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public FPSBackgroundPositionView(FPSBackgroundPositionViewModel vm)
            : this()
        {
            DataContext = vm;
            this.vm = vm;
            // InitUI is set in the constructor, so the view model can show an image only once this
            // view exists.
            vm.InitUI = source => imgBackground.Source = source;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // OK counts as accepted only when an image is shown. A source that is not a
            // BitmapSource passes null together with true.
            vm.CloseDialog(imgBackground.Source != null, imgBackground.Source as BitmapSource);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel passes false and leaves the image argument at its default.
            vm.CloseDialog(false);
        }
    }
}
