/*
 * Backs the game edit dialog. When an EditGameNotification arrives, OnNotificationChanged copies
 * the game item's fields into bindable properties and clears the change flags. From then on, the
 * setters mark each edit. The update command compares each edited value with the item and sends
 * only the differing ones to IGamesService, while Remove asks for confirmation before deleting.
 * Both finish through CloseEditDialog, which writes a result onto the notification and ends the
 * interaction. Each command pairs a busy flag with its CanExecute check, so a command is disabled
 * while its own handler runs.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Games.Interfaces;
using MelraZo.Modules.Games.Models;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;

namespace MelraZo.Modules.Games.ViewModels
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class EditGameViewModel : DialogBase
	{
		private IGamesService gameService;
		/// <summary>
		/// The game under edit, taken from the notification. Update and Remove use its Source as
		/// the game to change, and Update compares against its field values rather than the change
		/// flags.
		/// </summary>
		private GameItem item;
		/// <summary>
		/// The change flags are set by the setters. They are cleared only right after the fields are
		/// seeded from the item when the dialog opens, so Save waits for an edit.
		/// </summary>
		private bool nameChanged;
		private bool paramChanged;
		private bool workDirectoryChanged;

		#region Properties


		public const string NamePropertyName = "Name";
		private string _name;				
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				if (_name == value)
				{
					return;
				}
				
				_name = value;
				// Setting the flag and then re-querying the update command lets it enable on the
				// first edit; for example, "Foo" to "Foo2" sets nameChanged and CanUpdate turns
				// true.
				nameChanged = true;
				OnPropertyChanged(NamePropertyName);
                RaiseUpdateCanExecuteChanged();
			}
		}


		public const string LaunchPathPropertyName = "LaunchPath";
		private string _launchPath;
		public string LaunchPath
		{
			get
			{
				return _launchPath;
			}
			set
			{
				if (_launchPath == value)
				{
					return;
				}

				// LaunchPath sets no change flag and Update never sends it, so edits to it neither
				// enable nor reach the update.
				_launchPath = value;
				OnPropertyChanged(LaunchPathPropertyName);
			}
		}
		public const string ParametersPropertyName = "Parameters";
		private string _parameters;
		public string Parameters
		{
			get
			{
				return _parameters;
			}
			set
			{
				if (_parameters == value)
				{
					return;
				}

				_parameters = value;
				paramChanged = true;
				OnPropertyChanged(ParametersPropertyName);
			}
		}

        public const string WorkDerictoryPropertyName = "WorkDirectory";
        private string _workDirectory;
        public string WorkDirectory
        {
            get
            {
                return _workDirectory;
            }
            set
            {
                if ( _workDirectory == value)
                {
                    return;
                }

                _workDirectory = value;
                workDirectoryChanged = true;
                OnPropertyChanged(WorkDerictoryPropertyName);
            }
        }
        #endregion

        #region cancel command

        public const string IsDuringCancelPropertyName = "IsDuringCancel";
		private bool _isDuringCancel;

		public bool IsDuringCancel
		{
			get
			{
				return _isDuringCancel;
			}
		}
				
		DelegateCommand _cancelCommand;//cache


		public ICommand CancelCommand
		{
			get
			{
				// Commands are built on first read, so the Raise...CanExecuteChanged helpers
				// null-check the cached field, since before anything binds there is no command to
				// notify.
				if (_cancelCommand == null)
				{
					_cancelCommand = new DelegateCommand(Cancel, CanCancel);
				}

				return _cancelCommand;
			}
		}

		void Cancel()
		{
			try
			{
				// Cancel is synchronous, so the busy flag is up only while CloseEditDialog runs,
				// and the finally clears it even if closing throws.
				SetIsDuringCancel(true);
				CloseEditDialog(true);
			}
			catch (Exception ex)
			{
				LogService.Error("Cancel failed" + ex.Message + ex.StackTrace);
			}
			finally
			{
				SetIsDuringCancel(false);
			}
		}
		bool CanCancel()
		{
			return !_isDuringCancel;
		}

		void SetIsDuringCancel(bool isDuring)
		{
			_isDuringCancel = isDuring;
			RaiseCancelCanExecuteChanged();
			OnPropertyChanged(IsDuringCancelPropertyName);
		}

		void RaiseCancelCanExecuteChanged()
		{
			if (_cancelCommand != null)
			{
				_cancelCommand.RaiseCanExecuteChanged();
			}
		}

		#endregion

		#region update command

		public const string IsDuringUpdatePropertyName = "IsDuringUpdate";
		private bool _isDuringUpdate;

		public bool IsDuringUpdate
		{
			get
			{
				return _isDuringUpdate;
			}
		}

		DelegateCommand _updateCommand;//cache

		public ICommand UpdateCommand
		{
			get
			{
				if (_updateCommand == null)
				{
                    _updateCommand = new DelegateCommand(Update, CanUpdate);
				}

				return _updateCommand;
			}
		}

		/// <summary>
		/// async void, so exceptions are caught here and logged, and the dialog closes with a false
		/// result. Each of name, work directory and launch parameters that differs is sent to the
		/// service, in that order. If none differ, the method returns without closing.
		/// </summary>
		private async void Update()
		{
			try
			{
				SetIsDuringUpdate(true);
				var game = item.Source as MelraZo.Interfaces.Games.Models.Game;
				if (game != null)
				{
					// The early return still runs the finally, so IsDuringUpdate is cleared. A
					// null item or a null Name, WorkDirectory or LaunchParams on it makes this
					// line throw, which lands in the catch and closes with false.
					if (item.Name.Equals(Name) && item.WorkDirectory.Equals(WorkDirectory) && item.LaunchParams.Equals(Parameters))
					{
						return;
					}
					// Each await completes before the next check, so the calls run one at a time.
					// If a later call throws, the earlier ones have already been sent and the
					// dialog still closes with false.
					if (!item.Name.Equals(Name))
					{
						await gameService.ModifyGameNickName(game, Name);
					}
					if (!item.WorkDirectory.Equals(WorkDirectory))
					{
						await gameService.ModifyGameWorkDirectory(game, WorkDirectory);
					}
					if (!item.LaunchParams.Equals(Parameters))
					{
						await gameService.ModifyGameLaunchParams(game, Parameters);
					}
					CloseEditDialog(true);
				}
				else
				{
					throw new Exception("game is null");
				}
			}
			catch (Exception ex)
			{
				LogService.Error("Edit Game Failed:" + ex.Message + ex.StackTrace);
				CloseEditDialog(false);
			}
			finally
			{
				SetIsDuringUpdate(false);
			}
		}

		bool CanUpdate()
		{
			// Example: opening with name "Foo" leaves every flag false, so this is false; typing
			// "Foo2" makes it true; clearing the name to "" makes it false again. Editing back to
			// "Foo" keeps nameChanged set, so the command stays enabled, but Update then finds no
			// difference.
			return !_isDuringUpdate && !string.IsNullOrEmpty(Name) && (nameChanged || paramChanged || workDirectoryChanged);
		}

		void SetIsDuringUpdate(bool isDuring)
		{
			_isDuringUpdate = isDuring;
			RaiseUpdateCanExecuteChanged();
			OnPropertyChanged(IsDuringUpdatePropertyName);
		}

		void RaiseUpdateCanExecuteChanged()
		{
			if (_updateCommand != null)
			{
				_updateCommand.RaiseCanExecuteChanged();
			}
		}
		#endregion

		#region remove command

		public const string IsDuringRemovePropertyName = "IsDuringRemove";
		private bool _isDuringRemove;

		public bool IsDuringRemove
		{
			get
			{
				return _isDuringRemove;
			}
		}

		DelegateCommand _removeCommand;//cache

		public ICommand RemoveCommand
		{
			get
			{
				if (_removeCommand == null)
				{
					_removeCommand = new DelegateCommand(Remove, CanRemove);
				}

				return _removeCommand;
			}
		}

		private void Remove()
		{
			try
			{
				SetIsDuringRemove(true);
				var game = item.Source as MelraZo.Interfaces.Games.Models.Game;
				// If Source is not a Game, no confirmation is shown and the dialog stays open.
				if (game != null)
				{
					// The dialog closes only from the callback and only when the user confirms, so
					// declining leaves it open. The removal has its own try/catch because the
					// outer one does not cover the awaited call. The outer finally clears
					// IsDuringRemove once Show returns.
					Toolkit.Interactivity.MelraZoMessageBox.Show(new Confirmation()
					{
						Title = Ixtelin.Toolkit.Language.LanguageService.GetText("Games_RemoveFromList", Ixtelin.Toolkit.Controls.TextCases.Upper),
						Content = Ixtelin.Toolkit.Language.LanguageService.GetText("Games_RemoveGameTip")
					}, async (c) =>
					   {
						   if (c.Confirmed)
						   {
							   try
							   {
								   await gameService.RemoveGameAsync(game);
								   CloseEditDialog(true);
							   }
							   catch (Exception ex)
							   {
								   LogService.Error("Remove Game Failed:" + ex.Message + ex.StackTrace);
								   CloseEditDialog(false);
							   }
						   }
					   });
				}
			}
			catch (Exception ex)
			{
				LogService.Error("Remove Game Failed:" + ex.Message + ex.StackTrace);
				CloseEditDialog(false);
			}
			finally
			{
				SetIsDuringRemove(false);
			}
		}

		bool CanRemove()
		{
			return !_isDuringRemove;
		}

		void SetIsDuringRemove(bool isDuring)
		{
			_isDuringRemove = isDuring;
			RaiseRemoveCanExecuteChanged();
			OnPropertyChanged(IsDuringRemovePropertyName);
		}

		void RaiseRemoveCanExecuteChanged()
		{
			if (_removeCommand != null)
			{
				_removeCommand.RaiseCanExecuteChanged();
			}
		}
		#endregion

		#region add command

		public const string IsDuringAddPropertyName = "IsDuringAdd";
		private bool _isDuringAdd;

		public bool IsDuringAdd
		{
			get
			{
				return _isDuringAdd;
			}
		}

		DelegateCommand _addCommand;//cache

		public ICommand AddCommand
		{
			get
			{
				if (_addCommand == null)
				{
					_addCommand = new DelegateCommand(Add, CanAdd);
				}
				return _addCommand;
			}
		}

		
		void Add()
		{
			try
			{
				SetIsDuringAdd(true);
				// The filter has the "description|patterns" form: the localized text labels one
				// entry matching .exe, .lnk and .url files, and the dialog starts in the
				// ProgramFilesX86 special folder.
				string title = string.Format("{0}|*.exe;*.lnk;*.url;", Ixtelin.Toolkit.Language.LanguageService.GetText("Booster_Defrag_AddTitle"));
				var result = MelraZo.Common.Common.FileDialogHelper.ShowOpenFileDialog(title, ".exe", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86));
			}
			catch (Exception ex)
			{
				LogService.Error("Add failed:" + ex.Message + ex.StackTrace);
			}
			finally
			{
				SetIsDuringAdd(false);
			}
		}


		bool CanAdd()
		{
			return !_isDuringAdd;
		}

		void SetIsDuringAdd(bool isDuring)
		{
			_isDuringAdd = isDuring;
			RaiseAddCanExecuteChanged();
			OnPropertyChanged(IsDuringAddPropertyName);
		}

		void RaiseAddCanExecuteChanged()
		{
			if (_addCommand != null)
			{
				_addCommand.RaiseCanExecuteChanged();
			}
		}
		#endregion

		/// <summary>
		/// MEF builds this through the importing constructor. NonShared gives each import a fresh
		/// instance, so the flags and item never carry over between dialogs.
		/// </summary>
		[ImportingConstructor]
		public EditGameViewModel(IGamesService service)
		{
			gameService = service;
		}

        private void CloseEditDialog(bool result)
        {
            // A result is written only when the notification is an EditGameNotification; with any
            // other or a null notification, the interaction still ends, without a result.
            if (Notification != null && (Notification as EditGameNotification) != null)
            {
                (Notification as EditGameNotification).Result = result;
            }
            if (FinishInteraction != null)
            {
                FinishInteraction();
            }
        }

		protected override void OnNotificationChanged(INotification oldValue, INotification newValue)
		{
			base.OnNotificationChanged(oldValue, newValue);
			
			// Any notification that is not an EditGameNotification, null included, closes the
			// dialog at once with false.
			EditGameNotification editNofitication = newValue as EditGameNotification;
			if (editNofitication != null)
			{   
				item = editNofitication.Item;
				// These assignments go through the setters, so they raise change notifications; the
				// change flags they set are cleared after them, as seeding is no edit.
				Name = item.Name;
				LaunchPath = item.LaunchPath;
				Parameters = item.LaunchParams;
                WorkDirectory = item.WorkDirectory;
				nameChanged = paramChanged = workDirectoryChanged = false;
				// Clearing the flags bypasses the setters, so the command is re-queried here.
				// Otherwise it would keep the enabled state the seeding Name setter left behind.
				RaiseUpdateCanExecuteChanged();
			}
			else
			{
				CloseEditDialog(false);
			}
		}
	}
}
