/*
 * Code-behind for the stream detail view. MEF builds it with its StreamDetailViewModel, which
 * becomes the DataContext, and the view model's edit request opens the away-screen dialog.
 */
using MelraZo.Modules.Gamecaster.INotifications;
using MelraZo.Modules.Gamecaster.ViewModels;
using MelraZo.Toolkit.Interactivity;
using MelraZo.Toolkit.Controls;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace MelraZo.Modules.Gamecaster.Views
{
    /// <summary>
    /// Interaction logic for StreamDetailView.xaml
    /// </summary>
    [Export("Gamecaster_StreamDetail")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class StreamDetailView : UserControl
    {

        StreamDetailViewModel _vm = null;

        /// <summary>
        /// The only constructor, so the view can be created only with a view model supplied, here
        /// by MEF.
        /// </summary>
        [ImportingConstructor]
        public StreamDetailView(StreamDetailViewModel vm)
        {
            InitializeComponent();
            DataContext =_vm=vm;
            // The edit request opens the away-screen dialog; its end calls the request back.
            vm.EditBRBRequest.Raised += (s, e) =>
                DialogService.Show(typeof(EditBRBView), WindowStartupLocation.CenterOwner, (EditPathNotification)e.Context, n => e.Callback());
        }

    }
}
