/*
 * A notification view model that a Prism interaction request hosts, whose only behaviour is a
 * close command that runs the host-supplied FinishInteraction callback. While that call runs, the
 * _isDuringClose flag is held true so the command reports it cannot execute, which stops a second
 * close from starting.
 */
using System;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Mvvm;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;

namespace MelraZo.Modules.Deals.ViewModels
{
	public class FriendsStateSysNotification : BindableBase, ISystemNotification, IInteractionRequestAware, IRelease
	{
		public Action FinishInteraction { get; set; }

		public INotification Notification { get; set; }

		public const string IsDuringClosePropertyName = "IsDuringClose";

		private bool _isDuringClose;

		public bool IsDuringClose
		{
			get
			{
				return this._isDuringClose;
			}
		}

		private DelegateCommand _closeCommand;

		public ICommand CloseCommand
		{
			get
			{
				var command = this._closeCommand;
				if (command == null)
				{
					// The command is created on first read, and bound controls query CanClose to
					// enable or disable themselves.
					return this._closeCommand = new DelegateCommand(new Action(this.Close), new Func<bool>(this.CanClose));
				}
				return command;
			}
		}

		private void Close()
		{
			try
			{
				// The flag is set before the callback runs, and the finally block clears it, so a
				// throwing callback still re-enables the command.
				this.SetIsDuringClose(true);
				// The host assigns FinishInteraction through IInteractionRequestAware; if it is
				// still null, nothing closes and only a warning is logged.
				if (this.FinishInteraction == null)
				{
					LogService.Warn("FinishInteraction is null", "Close", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Modules\\MelraZo.Modules.Deals\\ViewModels\\FriendsStateSysNotification.cs", 68);
				}
				else
				{
					this.FinishInteraction();
				}
			}
			catch (Exception e)
			{
				LogService.Warn(e.ToString(), "Close", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Modules\\MelraZo.Modules.Deals\\ViewModels\\FriendsStateSysNotification.cs", 76);
			}
			finally
			{
				this.SetIsDuringClose(false);
			}
		}

		private bool CanClose()
		{
			return !this.IsDuringClose;
		}

		private void SetIsDuringClose(bool isDuring)
		{
			this._isDuringClose = isDuring;
			// Nothing is raised if no binding has read CloseCommand yet, because the command is
			// only created on first read.
			this.RaiseCloseCanExecuteChanged();
			base.OnPropertyChanged("IsDuringClose");
		}

		private void RaiseCloseCanExecuteChanged()
		{
			if (this._closeCommand != null)
			{
				this._closeCommand.RaiseCanExecuteChanged();
			}
		}

		public void Initialize()
		{
			var content = this.Notification.Content;
		}

		public void Release()
		{
		}
	}
}
