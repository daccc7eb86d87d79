/*
 * A dialog view, exported through MEF as a non-shared part. It passes its Browser element to the
 * view model and binds to that view model. Release disposes that browser. A left click on a
 * rectangle closes the dialog through the view model's CloseCommand.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Input;
using MelraZo.Common.Common;
using MelraZo.Modules.Deals.ViewModels;

namespace MelraZo.Modules.Deals.Views
{
    /// <summary>
    /// Interaction logic for GameLaunchZSilverNotificationDialogView.xaml
    /// </summary>
    [Export("Deals_GameLaunchZSilverNotificationDialog")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class GameLaunchZSilverNotificationDialogView : UserControl, IRelease
    {
        public GameLaunchZSilverNotificationDialogView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public GameLaunchZSilverNotificationDialogView(GameLaunchZSilverNotificationDialogViewModel vm)
            : this()
        {
            vm.Browser = this.Browser;

            DataContext = vm;
        }

        public void Release()
        {
            Browser.Dispose();
        }

        /// <summary>
        /// This relies on DataContext still holding the view model assigned by the importing
        /// constructor.
        /// </summary>
        private void Rectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (DataContext as GameLaunchZSilverNotificationDialogViewModel).CloseCommand.Execute(null);
        }
    }
}
