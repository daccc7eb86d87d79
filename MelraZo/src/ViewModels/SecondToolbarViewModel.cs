/*
 * Backs a toolbar that shows the user's avatar and two notification counts, and offers six
 * commands: open the profile page, open the change-password page, log out, open a web page in the
 * browser, open feedback and shut down the app. Every command follows the same pattern. A
 * DelegateCommand is built lazily, and its CanExecute reads an IsDuring flag. The execute method
 * sets that flag, does its work, logs any exception and clears the flag in finally. Avatar and the
 * counts are kept current by event handlers attached in the constructor.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Event;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Toolkit.Interactivity;
using Ixtelin.Toolkit.Common;
using Ixtelin.Toolkit.Controls;

namespace MelraZo.ViewModels
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class SecondToolbarViewModel : PageBase
	{
		#region private fields
		/// <summary>
		/// Used by ShowProfile and ChangePassword; ShowFeedback does not use this field and
		/// resolves its own instance from IocService at call time.
		/// </summary>
		private IIxtelinCenterService _ixtelinCenterService;
		private IAccountService _accountService;
		#endregion

		#region constructor
		[ImportingConstructor]
		public SecondToolbarViewModel(IAccountService accountService, IIxtelinCenterService ixtelinCenterService)
		{
			_ixtelinCenterService = ixtelinCenterService;
			_accountService = accountService;
			// These handlers only re-raise PropertyChanged; NotificationCount and NotReadCount
			// read their values live from AppNotificationService on every get, so no count is
			// cached here.
			AppNotificationService.NotReadCountChanged += AppNotificationService_NotReadCountChanged;
			AppNotificationService.Notifications.CollectionChanged += Notifications_CollectionChanged;
			// ThreadOption.UIThread delivers the event on the UI thread, so Avatar is assigned
			// where its bindings expect it.
			EventService.GetEvent<UserAvatarChangedEvent>().Subscribe(OnUserAvatarChanged, ThreadOption.UIThread); ;
			// Sets an initial avatar before any change event arrives; this try covers
			// GetCurrentUser, since OnUserAvatarChanged catches its own errors, and a failure
			// leaves Avatar null and is only logged.
			try
			{
				var user = accountService.GetCurrentUser();
				OnUserAvatarChanged(user);
			}
			catch (Exception e)
			{
				LogService.Error(e.ToString());
			}
		}
		#endregion

		#region public properties

		public int NotificationCount
		{
			get { return AppNotificationService.Notifications.Count; }
		}

		public int NotReadCount
		{
			get { return AppNotificationService.NotReadCount; }
		}
		public const string NotificationCountPropertyName = "NotificationCount";
		public const string NotReadCountPropertyName = "NotReadCount";
		public const string AvatarPropertyName = "Avatar";
		private ImageSource _avatar = null;
		public ImageSource Avatar
		{
			get
			{
				return _avatar;
			}
			private set
			{
				// An unchanged value returns early so bindings are not refreshed for nothing.
				if (_avatar == value)
				{
					return;
				}

				_avatar = value;

				// Update bindings, no broadcast
				OnPropertyChanged(AvatarPropertyName);
			}
		}

		public const string IsDuringShowProfilePropertyName = "IsDuringShowProfile";
		private bool _isDuringShowProfile = false;
		public bool IsDuringShowProfile
		{
			get
			{
				return _isDuringShowProfile;
			}
		}

		private DelegateCommand _showProfileCommand;
		public ICommand ShowProfileCommand
		{
			get
			{
				// Created on first read and then reused, so every binding shares the one instance
				// whose CanExecuteChanged the flag setter raises.
				if (_showProfileCommand == null)
				{
					_showProfileCommand = new DelegateCommand(ShowProfile, CanShowProfile);
				}

				return _showProfileCommand;
			}
		}

		/// <summary>
		/// async void cannot be awaited by the caller, so every exception is caught here. While
		/// OpenIxtelinCenter is pending the flag stays true and CanShowProfile returns false, so a
		/// second click during the await does nothing until finally clears the flag.
		/// </summary>
		private async void ShowProfile()
		{
			try
			{
				SetIsDuringShowProfile(true);
				await _ixtelinCenterService.OpenIxtelinCenter(IxtelinCenterPageNames.Profile);
			}
			catch (Exception e)
			{
				LogService.Error(e.ToString());
			}
			finally
			{
				SetIsDuringShowProfile(false);
			}
		}

		private bool CanShowProfile()
		{
			return !_isDuringShowProfile;
		}

		/// <summary>
		/// The flag is stored before CanExecuteChanged is raised because the command re-queries
		/// CanShowProfile in response and must see the new value.
		/// </summary>
		private void SetIsDuringShowProfile(bool isDuring)
		{
			_isDuringShowProfile = isDuring;
			RaiseShowProfileCanExecuteChanged();
			OnPropertyChanged(IsDuringShowProfilePropertyName);
		}

		private void RaiseShowProfileCanExecuteChanged()
		{
			// If no binding has read ShowProfileCommand yet, no command exists and there is
			// nothing to notify.
			if (_showProfileCommand != null)
			{
				_showProfileCommand.RaiseCanExecuteChanged();
			}
		}

		public const string IsDuringChangePasswordPropertyName = "IsDuringChangePassword";
		private bool _isDuringChangePassword = false;
		public bool IsDuringChangePassword
		{
			get
			{
				return _isDuringChangePassword;
			}
		}

		private DelegateCommand _changePasswordCommand;
		public ICommand ChangePasswordCommand
		{
			get
			{
				if (_changePasswordCommand == null)
				{
					_changePasswordCommand = new DelegateCommand(ChangePassword, CanChangePassword);
				}

				return _changePasswordCommand;
			}
		}

		/// <summary>
		/// Same guard as ShowProfile, but opens the change-password page instead.
		/// </summary>
		private async void ChangePassword()
		{
			try
			{
				SetIsDuringChangePassword(true);
                await _ixtelinCenterService.OpenIxtelinCenter(IxtelinCenterPageNames.ChangePassword);
			}
			catch (Exception e)
			{
				LogService.Error(e.ToString());
			}
			finally
			{
				SetIsDuringChangePassword(false);
			}
		}

		private bool CanChangePassword()
		{
			return !_isDuringChangePassword;
		}

		private void SetIsDuringChangePassword(bool isDuring)
		{
			_isDuringChangePassword = isDuring;
			RaiseChangePasswordCanExecuteChanged();
			OnPropertyChanged(IsDuringChangePasswordPropertyName);
		}

		private void RaiseChangePasswordCanExecuteChanged()
		{
			if (_changePasswordCommand != null)
			{
				_changePasswordCommand.RaiseCanExecuteChanged();
			}
		}

		public const string IsDuringLogoutPropertyName = "IsDuringLogout";
		private bool _isDuringLogout = false;
		public bool IsDuringLogout
		{
			get
			{
				return _isDuringLogout;
			}
		}

		private DelegateCommand _logoutCommand;
		public ICommand LogoutCommand
		{
			get
			{
				if (_logoutCommand == null)
				{
					_logoutCommand = new DelegateCommand(Logout, CanLogout);
				}

				return _logoutCommand;
			}
		}

		/// <summary>
		/// LogoutCommand stays disabled while LogoutAsync is pending; a failed logout is only
		/// logged, and the flag is still cleared.
		/// </summary>
		private async void Logout()
		{
			try
			{
				SetIsDuringLogout(true);
				await _accountService.LogoutAsync();
			}
			catch (Exception e)
			{
				LogService.Error(e.ToString());
			}
			finally
			{
				SetIsDuringLogout(false);
			}
		}

		private bool CanLogout()
		{
			return !_isDuringLogout;
		}

		private void SetIsDuringLogout(bool isDuring)
		{
			_isDuringLogout = isDuring;
			RaiseLogoutCanExecuteChanged();
			OnPropertyChanged(IsDuringLogoutPropertyName);
		}

		private void RaiseLogoutCanExecuteChanged()
		{
			if (_logoutCommand != null)
			{
				_logoutCommand.RaiseCanExecuteChanged();
			}
		}

		public const string IsDuringViewZVaultPropertyName = "IsDuringViewZVault";
		private bool _isDuringViewZVault = false;
		public bool IsDuringViewZVault
		{
			get
			{
				return _isDuringViewZVault;
			}
		}

		private DelegateCommand _viewZVaultCommand;
		public ICommand ViewZVaultCommand
		{
			get
			{
				if (_viewZVaultCommand == null)
				{
					_viewZVaultCommand = new DelegateCommand(ViewZVault, CanViewZVault);
				}

				return _viewZVaultCommand;
			}
		}

		/// <summary>
		/// Synchronous: Process.Start returns without waiting for the page, so the flag is set and
		/// cleared within this one call.
		/// </summary>
		private void ViewZVault()
		{
			try
			{
				SetIsDuringViewZVault(true);
				System.Diagnostics.Process.Start("https://wallet.vendor.example/");
			}
			catch (Exception e)
			{
				LogService.Error(e.ToString());
			}
			finally
			{
				SetIsDuringViewZVault(false);
			}
		}

		private bool CanViewZVault()
		{
			return !_isDuringViewZVault;
		}

		private void SetIsDuringViewZVault(bool isDuring)
		{
			_isDuringViewZVault = isDuring;
			RaiseViewZVaultCanExecuteChanged();
			OnPropertyChanged(IsDuringViewZVaultPropertyName);
		}

		private void RaiseViewZVaultCanExecuteChanged()
		{
			if (_viewZVaultCommand != null)
			{
				_viewZVaultCommand.RaiseCanExecuteChanged();
			}
		}

		public const string IsDuringShowFeedbackPropertyName = "IsDuringShowFeedback";
		private bool _isDuringShowFeedback = false;
		public bool IsDuringShowFeedback
		{
			get
			{
				return _isDuringShowFeedback;
			}
		}

		private DelegateCommand _showFeedbackCommand;
		public ICommand ShowFeedbackCommand
		{
			get
			{
				if (_showFeedbackCommand == null)
				{
					_showFeedbackCommand = new DelegateCommand(ShowFeedback, CanShowFeedback);
				}

				return _showFeedbackCommand;
			}
		}

		private void ShowFeedback()
		{
			try
			{
				SetIsDuringShowFeedback(true);
				// Resolved at call time. If the service is null or not yet initialized, nothing
				// opens and nothing is logged.
				var service = IocService.GetInstance<IIxtelinCenterService>();
				if (service != null && service.IsInitialized)
				{
					service.OpenFeedback(UserFeedbackCategories.General);
				}
			}
			catch (Exception e)
			{
				LogService.Error(e.ToString());
			}
			finally
			{
				SetIsDuringShowFeedback(false);
			}
		}

		private bool CanShowFeedback()
		{
			return !_isDuringShowFeedback;
		}

		private void SetIsDuringShowFeedback(bool isDuring)
		{
			_isDuringShowFeedback = isDuring;
			RaiseShowFeedbackCanExecuteChanged();
			OnPropertyChanged(IsDuringShowFeedbackPropertyName);
		}

		private void RaiseShowFeedbackCanExecuteChanged()
		{
			if (_showFeedbackCommand != null)
			{
				_showFeedbackCommand.RaiseCanExecuteChanged();
			}
		}

		public const string IsDuringShutdownPropertyName = "IsDuringShutdown";
		private bool _isDuringShutdown = false;
		public bool IsDuringShutdown
		{
			get
			{
				return _isDuringShutdown;
			}
		}

		private DelegateCommand _shutdownCommand;
		public ICommand ShutdownCommand
		{
			get
			{
				if (_shutdownCommand == null)
				{
					_shutdownCommand = new DelegateCommand(Shutdown, CanShutdown);
				}

				return _shutdownCommand;
			}
		}

		/// <summary>
		/// Runs synchronously like ViewZVault, so the flag is cleared in finally as soon as
		/// AppService.Shutdown returns or throws.
		/// </summary>
		private void Shutdown()
		{
			try
			{
				SetIsDuringShutdown(true);
				AppService.Shutdown();
			}
			catch (Exception e)
			{
				LogService.Error(e.ToString());
			}
			finally
			{
				SetIsDuringShutdown(false);
			}
		}

		private bool CanShutdown()
		{
			return !_isDuringShutdown;
		}

		private void SetIsDuringShutdown(bool isDuring)
		{
			_isDuringShutdown = isDuring;
			RaiseShutdownCanExecuteChanged();
			OnPropertyChanged(IsDuringShutdownPropertyName);
		}

		private void RaiseShutdownCanExecuteChanged()
		{
			if (_shutdownCommand != null)
			{
				_shutdownCommand.RaiseCanExecuteChanged();
			}
		}
		#endregion

		#region private methods
		/// <summary>
		/// A null user makes the Profile dereference throw; the exception is caught and logged, and
		/// Avatar keeps its previous value.
		/// </summary>
		private void OnUserAvatarChanged(User user)
		{
			try
			{
				// Uses the profile bitmap when both Profile and its Avatar are present; otherwise
				// it falls back to the built-in icon that Icon.GetIcon returns for a fixed id.
				if (user.Profile != null && user.Profile.Avatar != null)
				{
					Avatar = BitmapHelper.BitmapToBitmapSource(user.Profile.Avatar);
				}
				else
				{
					Avatar = Icon.GetIcon(50010003);
				}
			}
			catch (Exception e)
			{
				LogService.Error(e.ToString());
			}
		}

		private void AppNotificationService_NotReadCountChanged(object sender, AppNotificationNotRreadCountArgs e)
		{
			OnPropertyChanged(NotReadCountPropertyName);
		}

		private void Notifications_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			OnPropertyChanged(NotificationCountPropertyName);
		}
		#endregion
	}
}
