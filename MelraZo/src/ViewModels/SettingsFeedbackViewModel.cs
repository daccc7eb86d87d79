/*
 * Backs a feedback dialog in which the user picks one of three categories, enters a subject and a
 * description, optionally attaches log files, and submits through IAccountService. When the dialog
 * is opened with a FeedbackNotification, Initialize prefills the fields and the view width from
 * it, and Submit reads it again to mark crash reports. Submit and the bug-hunting link guard
 * themselves with IsDuring flags that CanExecute reads, so their commands are disabled while they
 * run. Initialize attaches a language-change handler that refreshes the category texts, and
 * Release detaches it, so the two calls must be paired.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Model;
using Ixtelin.Toolkit.Language;
using MelraZo.Toolkit.Interactivity;


namespace MelraZo.ViewModels
{
	/// <summary>
	/// Pairs a category value with a text key; Resource_LanguageChanged calls UpdateText on each
	/// item to refresh its displayed text.
	/// </summary>
	public class SettingsFeedbackCategoryItem : SelectionItemEx<UserFeedbackCategories>
	{
		public SettingsFeedbackCategoryItem(UserFeedbackCategories value, string textKey)
			: base(value, textKey)
		{
		}
	}

	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class SettingsFeedbackViewModel : PageBase, IDialog, IInteractionRequestAware, IRelease
	{
		#region private fields
		private readonly IAccountService _accountService;
		/// <summary>
		/// Filled once in the constructor; this class never adds or removes items afterwards, so
		/// lookups in Initialize search the same three entries.
		/// </summary>
		private ObservableCollection<SettingsFeedbackCategoryItem> _feedbackCategories = new ObservableCollection<SettingsFeedbackCategoryItem>();
		#endregion

		#region constructor
		[ImportingConstructor]
		public SettingsFeedbackViewModel(IAccountService accountService)
		{
			_feedbackCategories.Add(new SettingsFeedbackCategoryItem(UserFeedbackCategories.BugReport, "Settings_Feedback_Problem"));
			_feedbackCategories.Add(new SettingsFeedbackCategoryItem(UserFeedbackCategories.FeatureRequest, "Settings_Feedback_Suggestion"));
			_feedbackCategories.Add(new SettingsFeedbackCategoryItem(UserFeedbackCategories.General, "Settings_Feedback_Other"));

			// BugReport is the default selection, because it is added first.
			_selectedFeedbackCategory = _feedbackCategories[0];

			_accountService = accountService;
		}
		#endregion

		#region public properties
		public ObservableCollection<SettingsFeedbackCategoryItem> FeedbackCategories
		{
			get
			{
				return _feedbackCategories;
			}
		}

		public const string SelectedFeedbackCategoryPropertyName = "SelectedFeedbackCategory";
		private SettingsFeedbackCategoryItem _selectedFeedbackCategory;
		public SettingsFeedbackCategoryItem SelectedFeedbackCategory
		{
			get
			{
				return _selectedFeedbackCategory;
			}
			set
			{
				if (_selectedFeedbackCategory == value)
				{
					return;
				}

				_selectedFeedbackCategory = value;
				OnPropertyChanged(SelectedFeedbackCategoryPropertyName);
			}
		}

		public const string SubjectPropertyName = "Subject";
		private string _subject;
		public string Subject
		{
			get
			{
				return _subject;
			}
			set
			{
				// Strings compare by value here, so assigning the same text raises no
				// notification.
				if (_subject == value)
				{
					return;
				}

				_subject = value;
				OnPropertyChanged(SubjectPropertyName);
			}
		}

		public const string DescriptionPropertyName = "Description";
		private string _description;
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				if (_description == value)
				{
					return;
				}

				_description = value;
				OnPropertyChanged(DescriptionPropertyName);
			}
		}

		public const string IsSendLogFilePropertyName = "IsSendLogFile";
		private bool _isSendLogFile;
		public bool IsSendLogFile
		{
			get
			{
				return _isSendLogFile;
			}
			set
			{
				if (_isSendLogFile == value)
				{
					return;
				}

				_isSendLogFile = value;
				OnPropertyChanged(IsSendLogFilePropertyName);
			}
		}

		public Action<Size> SetSizeAction
		{
			get
			{
				return _setSizeAction;
			}
			set
			{
				_setSizeAction = value;
			}
		}
		private Action<Size> _setSizeAction = null;

		/// <summary>
		/// Read by Initialize and Submit; when it is a FeedbackNotification it drives the prefill
		/// and the crash-report title.
		/// </summary>
		public INotification Notification
		{
			get
			{
				return _notification;
			}
			set
			{
				_notification = value;
			}
		}
		private INotification _notification = null;

		public Action FinishInteraction
		{
			get
			{
				return _finishInteraction;
			}
			set
			{
				_finishInteraction = value;
			}
		}
		private Action _finishInteraction = null;

		/// <summary>
		/// Used only by Initialize to set Width; a null view skips that step.
		/// </summary>
		public FrameworkElement View
		{
			get
			{
				return _view;
			}
			set
			{
				_view = value;
			}
		}
		private FrameworkElement _view = null;

		public const string IsDuringSubmitPropertyName = "IsDuringSubmit";
		private bool _isDuringSubmit;
		public bool IsDuringSubmit
		{
			get
			{
				return _isDuringSubmit;
			}
		}

		private DelegateCommand _submitCommand;
		public ICommand SubmitCommand
		{
			get
			{
				if (_submitCommand == null)
				{
					_submitCommand = new DelegateCommand(Submit, CanSubmit);
				}

				return _submitCommand;
			}
		}

		/// <summary>
		/// async void, so all failures must be caught here. The method builds a UserFeedback from
		/// the current fields, sends it, and then shows a success or failure message.
		/// </summary>
		private async void Submit()
		{
			try
			{
				SetIsDuringSubmit(true);

				var feedback = new UserFeedback();

				// A null selection, which Initialize can produce when no category matches, falls
				// back to General.
				if (_selectedFeedbackCategory != null)
				{
					feedback.Category = _selectedFeedbackCategory.Value;
				}
				else
				{
					feedback.Category = UserFeedbackCategories.General;
				}

				feedback.Title = _subject;
				feedback.Description = _description;

				feedback.SupplementalData = Assembly.GetEntryAssembly().GetName().Version.ToString();

				if (_isSendLogFile == true)
				{
					feedback.IsIncludeLogs = true;
					// File gathering runs on a thread-pool thread so the UI stays responsive; the
					// await then resumes on the captured context before the files are assigned.
					var files = await Task.Run(() =>
					{
						return FeedbackDataHelper.GetFeedbackDataFiles();
					});
					feedback.SupplementalFiles = files;
				}

				// Checked after the subject has been copied, so a crash report always gets the
				// fixed title and the empty-title fallback below never applies to it.
				var feedbackNotification = Notification as FeedbackNotification;
				if (feedbackNotification != null && feedbackNotification.IsCrashReport)
				{
					feedback.Title = "Crash Report";
				}

				// An empty subject becomes the enum name, e.g. FeatureRequest gives the title
				// "FeatureRequest".
				if (string.IsNullOrEmpty(feedback.Title))
				{
					feedback.Title = feedback.Category.ToString();
				}

				// Any exception, from gathering files or from sending, lands in the catch, which
				// logs it and shows the failure text. In both outcomes, finally re-enables
				// SubmitCommand.
				await _accountService.SendUserFeedbackAsync(feedback);

				var notification = new Notification();
				notification.Content = LanguageService.GetText("SubmitSuccessed");
				DialogService.Show<Notification>(string.Empty, WindowStartupLocation.CenterOwner, notification);
			}
			catch (Exception e)
			{
				LogService.Error(e.ToString());
				var notification = new Notification();
				notification.Content = LanguageService.GetText("SubmitFailed");
				DialogService.Show<Notification>(string.Empty, WindowStartupLocation.CenterOwner, notification);
			}
			finally
			{
				SetIsDuringSubmit(false);
			}
		}

		private bool CanSubmit()
		{
			return !_isDuringSubmit;
		}

		private void SetIsDuringSubmit(bool isDuring)
		{
			_isDuringSubmit = isDuring;
			RaiseSubmitCanExecuteChanged();
			OnPropertyChanged(IsDuringSubmitPropertyName);
		}

		private void RaiseSubmitCanExecuteChanged()
		{
			if (_submitCommand != null)
			{
				_submitCommand.RaiseCanExecuteChanged();
			}
		}

		public const string IsDuringOpenIxtelinBugHuntingRewardProgramPropertyName = "IsDuringOpenIxtelinBugHuntingRewardProgram";
		private bool _isDuringOpenIxtelinBugHuntingRewardProgram;
		public bool IsDuringOpenIxtelinBugHuntingRewardProgram
		{
			get
			{
				return _isDuringOpenIxtelinBugHuntingRewardProgram;
			}
		}

		private DelegateCommand _openIxtelinBugHuntingRewardProgramCommand;
		public ICommand OpenIxtelinBugHuntingRewardProgramCommand
		{
			get
			{
				if (_openIxtelinBugHuntingRewardProgramCommand == null)
				{
					_openIxtelinBugHuntingRewardProgramCommand = new DelegateCommand(OpenIxtelinBugHuntingRewardProgram, CanOpenIxtelinBugHuntingRewardProgram);
				}

				return _openIxtelinBugHuntingRewardProgramCommand;
			}
		}

		private void OpenIxtelinBugHuntingRewardProgram()
		{
			try
			{
				SetIsDuringOpenIxtelinBugHuntingRewardProgram(true);
				// Process.Start returns without waiting for the page, so the flag is set and
				// cleared within this one call.
				Process.Start("http://www.vendor.example/bug-hunting-reward-program/");
			}
			catch (Exception e)
			{
				LogService.Error(e.ToString());
			}
			finally
			{
				SetIsDuringOpenIxtelinBugHuntingRewardProgram(false);
			}
		}

		private bool CanOpenIxtelinBugHuntingRewardProgram()
		{
			return !_isDuringOpenIxtelinBugHuntingRewardProgram;
		}

		private void SetIsDuringOpenIxtelinBugHuntingRewardProgram(bool isDuring)
		{
			_isDuringOpenIxtelinBugHuntingRewardProgram = isDuring;
			RaiseOpenIxtelinBugHuntingRewardProgramCanExecuteChanged();
			OnPropertyChanged(IsDuringOpenIxtelinBugHuntingRewardProgramPropertyName);
		}

		private void RaiseOpenIxtelinBugHuntingRewardProgramCanExecuteChanged()
		{
			if (_openIxtelinBugHuntingRewardProgramCommand != null)
			{
				_openIxtelinBugHuntingRewardProgramCommand.RaiseCanExecuteChanged();
			}
		}
		#endregion

		#region IDialog
		public void PreInitialize()
		{
		}
		#endregion

		#region IPageBase
		/// <summary>
		/// Notification and View must be assigned before this runs for the prefill to apply.
		/// Otherwise the constructor state remains: BugReport selected and the text fields unset.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();

			var feedbackNotification = Notification as FeedbackNotification;
			if (feedbackNotification != null)
			{
				if (_view != null)
				{
					// Negative widths are clamped to zero, e.g. -20 becomes 0 while 640 stays 640.
					_view.Width = Math.Max(0, feedbackNotification.ViewWidth);
				}

				// FirstOrDefault gives null when no item matches; Submit then sends General.
				SelectedFeedbackCategory = _feedbackCategories.FirstOrDefault(p => p.Value == feedbackNotification.FeedbackCategory);
				// Null texts become empty strings; the property setters raise PropertyChanged, so
				// the bound fields show the prefilled values.
				Subject = feedbackNotification.Subject ?? string.Empty;
				Description = feedbackNotification.Description ?? string.Empty;
				IsSendLogFile = feedbackNotification.IsSendLogFile;
			}

			// Subscribed here, not in the constructor, so that Release can remove it. Each
			// Initialize needs a matching Release, or the handler stays attached to the shared
			// resource.
			LanguageService.Resource.LanguageChanged += Resource_LanguageChanged;
		}

		public override void Release()
		{
			LanguageService.Resource.LanguageChanged -= Resource_LanguageChanged;
			base.Release();
		}
		#endregion

		#region private methods
		private void Resource_LanguageChanged(object sender, Ixtelin.Language.LanguageChangedEventArgs e)
		{
			// Refreshes every item's text in place, so the displayed list follows the new language
			// without being rebuilt.
			foreach (var s in _feedbackCategories)
			{
				s.UpdateText();
			}
		}
		#endregion
	}
}
