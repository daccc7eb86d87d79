/*
 * A view for in-game streaming settings, created as a separate instance on each import. It binds
 * to the imported view model and registers the module's hotkey check with the hotkey validation
 * rule. Its click handlers navigate by export name or start a login on a streaming platform, and a
 * popup asks before a streaming account is removed. Release must be called to undo what the
 * constructor registered.
 */
using System.CodeDom.Compiler;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using MelraZo.Common.Common;
using MelraZo.Common.Navigation;
using MelraZo.Modules.Gamecaster.INotifications;
using MelraZo.Modules.Gamecaster.ViewModels;
using MelraZo.Toolkit.Interactivity;
using MelraZo.Toolkit.ValidationRules;
using Ixtelin.GameCaster.Common.Stream;

namespace MelraZo.Modules.Gamecaster.Views
{
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export("Gamecaster_InGame")]
	public partial class InGameView : UserControl, IRelease
	{
		/// <summary>
		/// Set only by the importing constructor; with the parameterless constructor it stays null,
		/// and the login handlers and Release would then throw.
		/// </summary>
		private InGameViewModel _vm;

		public InGameView()
		{
			InitializeComponent();
		}

		[ImportingConstructor]
		public InGameView(InGameViewModel vm)
			: this()
		{
			_vm = vm;
			DataContext = vm;
			// HotKeyValidationRule is reached through the type, not through an instance, so this
			// registration outlives the view until Release removes it.
			HotKeyValidationRule.AddFunc(_vm.GamecasterModule.CheckHotkey);
			// The edit requests open the away-screen and watermark dialogs; their end calls the request back.
			// The view model is shared by every InGameView, so Release detaches these again.
			vm.EditBRBRequest.Raised += EditBRBRequest_Raised;
			vm.EditLogoRequest.Raised += EditLogoRequest_Raised;
		}

		private void EditBRBRequest_Raised(object sender, InteractionRequestedEventArgs e)
		{
			// The cast throws unless the request was raised with an EditPathNotification as its
			// context; the dialog's result n is ignored and only e.Callback is run.
			DialogService.Show(typeof(EditBRBView), WindowStartupLocation.CenterOwner, (EditPathNotification)e.Context, n => e.Callback());
		}

		private void EditLogoRequest_Raised(object sender, InteractionRequestedEventArgs e)
		{
			DialogService.Show(typeof(EditLogoView), WindowStartupLocation.CenterOwner, (EditPathNotification)e.Context, n => e.Callback());
		}

		private void btnSteamDetail_Click(object sender, RoutedEventArgs e)
		{
			// The navigation targets are export names, so they must match the Export attribute
			// strings, as "Gamecaster_InGame" does on this class.
			NavigationService.Navigate("Gamecaster_StreamDetail");
		}

		private void btnCaptureDetail_Click(object sender, RoutedEventArgs e)
		{
			NavigationService.Navigate("Gamecaster_CaptureDetail");
		}

		private void btnDevicesDetail_Click(object sender, RoutedEventArgs e)
		{
			NavigationService.Navigate("Gamecaster_DeviceDetail");
		}

		private void btnFPSDetail_Click(object sender, RoutedEventArgs e)
		{
		}

		private void cbVideoCaptureCard_Selection(object sender, SelectionChangedEventArgs e)
		{
			var cb = sender as ComboBox;
			// When the selection is cleared (index -1), it is forced back to the first item; that
			// raises SelectionChanged again with index 0, so the handler does not loop.
			if (cb.SelectedIndex < 0)
			{
				cb.SelectedIndex = 0;
			}
		}

		private void btnTwitch_Click(object sender, RoutedEventArgs e)
		{
			// Each platform button differs only in the StreamingPlatform value it passes to the
			// same login call.
			_vm.GamecasterModule.LoginStreamingPlatform(StreamingPlatform.Twitch);
		}

		private void btnYoutube_Click(object sender, RoutedEventArgs e)
		{
			_vm.GamecasterModule.LoginStreamingPlatform(StreamingPlatform.Youtube);
		}

		private void btnHitbox_Click(object sender, RoutedEventArgs e)
		{
			_vm.GamecasterModule.LoginStreamingPlatform(StreamingPlatform.Hitbox);
		}

		private void btnAzubu_Click(object sender, RoutedEventArgs e)
		{
			_vm.GamecasterModule.LoginStreamingPlatform(StreamingPlatform.Azubu);
		}

		private void btnPanda_Click(object sender, RoutedEventArgs e)
		{
			_vm.GamecasterModule.LoginStreamingPlatform(StreamingPlatform.PandaTV);
		}

		private void btnDouyu_Click(object sender, RoutedEventArgs e)
		{
			_vm.GamecasterModule.LoginStreamingPlatform(StreamingPlatform.Douyu);
		}

		/// <summary>
		/// Making the grid focusable and focusing it moves keyboard focus off whichever control had
		/// it, such as a text box.
		/// </summary>
		private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
		{
			(sender as Grid).Focusable = true;
			(sender as Grid).Focus();

		}

		/// <summary>
		/// Undoes the AddFunc and the request handlers from the constructor so the shared rule and
		/// the shared view model stop calling into this view.
		/// </summary>
		public void Release()
		{
			HotKeyValidationRule.RemoveFunc(_vm.GamecasterModule.CheckHotkey);
			_vm.EditBRBRequest.Raised -= EditBRBRequest_Raised;
			_vm.EditLogoRequest.Raised -= EditLogoRequest_Raised;
		}

		private void SelectedAccountBtn_MouseEnter(object sender, MouseEventArgs e)
		{
			canvasRemove.Visibility = Visibility.Visible;
		}

		private void SelectedAccountBtn_MouseLeave(object sender, MouseEventArgs e)
		{
			// The remove canvas stays visible while the confirmation popup is open, even after the
			// pointer leaves the button.
			if (!rzPopupRemoveStreamingAccount.IsOpen)
				canvasRemove.Visibility = Visibility.Hidden;
		}

		private void SelectedAccountBtn_Click(object sender, RoutedEventArgs e)
		{
			rzPopupRemoveStreamingAccount.IsOpen = true;
		}

		private void btnRemoveConfirm_Click(object sender, RoutedEventArgs e)
		{
			// This only closes the popup; the remove canvas stays visible until the next
			// MouseLeave on the account button.
			rzPopupRemoveStreamingAccount.IsOpen = false;
		}
	}
}
