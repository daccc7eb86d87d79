using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Booster;
using MelraZo.Interfaces.Booster.Event;
using MelraZo.Interfaces.Booster.Model;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace MelraZo.Modules.Booster.ViewModels
{
	/// <summary>
	/// This class provies the notification to show when a user is going to boost their system
	/// <see cref="INotification"/> 
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class BoostPopupViewModel : DialogBase, ISystemNotification, IInteractionRequestAware, IRelease
	{
		#region Service
		private IBoostService service;
		#endregion

		#region private Paramters

		private bool _isDuringClose;
		#endregion

		#region Paramters for UI

		/// <summary>
		///  state of the boost property
		/// </summary>
		public const string BoostStatePropertyName = "BoostState";
		private TaskStates _boostState;

		/// <summary>
		///  the count number of the items need to be boosted
		/// </summary>
		public const string BoostItemCountPropertyName = "BoostItemCount";
		private int _boostItemCount;

		/// <summary>
		///  the count number of the items have been Boosted
		/// </summary>
		public const string BoostedItemCountPropertyName = "BoostedItemCount";
		private int _boostedItemCount;

		/// <summary>
		/// the RAM realse in Boosting
		/// </summary>
		public const string BoostRealseStoragePropertyName = "BoostRealseStorage";
		private int _boostRealseStorage;

		/// <summary>
		/// the progress of the Booster process
		/// </summary>
		public const string BoostProgressPropertyName = "BoostProgress";
		private int _boostProgress;
		/// <summary>
		/// event for the change of a boostStates
		/// </summary>
		public event EventHandler<TaskStates> StateChanged;
		#endregion

		#region Constructors
		/// <summary>
		/// constructors.
		/// </summary>
		/// <param name="service">service</param>
		[ImportingConstructor]
		public BoostPopupViewModel(IBoostService service)
		{
			this.service = service;
		}

		#endregion

		#region Proprieties
		/// <summary>
		/// Gets or sets the process's state.
		/// </summary>
		public TaskStates BoostState
		{
			get
			{
				return _boostState;
			}
			set
			{
				// Setting an equal value raises no change notification; the same rule holds for
				// every property below.
				if (_boostState == value)
				{
					return;
				}

				_boostState = value;
				OnPropertyChanged(BoostStatePropertyName);
			}
		}

		/// <summary>
		/// Gets or sets the count number of the items need to be boosted.
		/// </summary>
		public int BoostItemCount
		{
			get
			{
				return _boostItemCount;
			}
			set
			{
				if (_boostItemCount == value)
				{
					return;
				}

				_boostItemCount = value;
				OnPropertyChanged(BoostItemCountPropertyName);
			}
		}

		/// <summary>
		/// Gets or sets the count number of the items have been Boosted.
		/// </summary>
		public int BoostedItemCount
		{
			get
			{
				return _boostedItemCount;
			}
			set
			{
				if (_boostedItemCount == value)
				{
					return;
				}

				_boostedItemCount = value;
				OnPropertyChanged(BoostedItemCountPropertyName);
			}
		}
		/// <summary>
		///  the RAM realseed in Boosting.
		/// </summary>
		public int BoostRealseStorage
		{
			get
			{
				return _boostRealseStorage;
			}
			set
			{
				if (_boostRealseStorage == value)
				{
					return;
				}

				_boostRealseStorage = value;
				OnPropertyChanged(BoostRealseStoragePropertyName);
			}
		}

		/// <summary>
		/// Gets or sets the progress of the Booster process.
		/// </summary>
		public int BoostProgress
		{
			get
			{
				return _boostProgress;
			}
			set
			{
				if (_boostProgress == value)
				{
					return;
				}

				_boostProgress = value;
				OnPropertyChanged(BoostProgressPropertyName);
			}
		}
		#endregion

		#region Raise an Event
		/// <summary>
		/// raise a event for a state changed
		/// </summary>
		/// <param name="state">state</param>
		private void RaiseStateChanged(TaskStates state)
		{
			StateChanged?.Invoke(this, state);
		}
		#endregion

		#region override methods

		/// <summary>
		/// Initialize view model.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			this.Init();

			// If the boost already ended before the popup opened, no state event will arrive to
			// close it, so it closes itself here.
			var state = service.GetState();
			if (state == TaskStates.Ready || state == TaskStates.Completed)
			{
				this.CloseInner();
			}
		}

		/// <summary>
		/// Release all event subscriptions.
		/// </summary>
		public override void Release()
		{
			base.Release();
			// Both subscriptions are removed so the shared event aggregator stops calling back
			// into this popup.
			this.UnSubscribeBoostProcessChangedEvent();
			this.UnSubscribeBoostTaskStateChangedEvent();
		}
		#endregion

		#region private methods

		/// <summary>
		/// init all information need to show on Ui.
		/// </summary>
		private void Init()
		{
			// During restoring, the figures come from the last boost stored on the module instead
			// of the service's current lists.
			this.BoostState = service.GetState();
			if (this.BoostState == TaskStates.Restoring)
			{
				this.BoostItemCount = BoosterModule.lastItemsCount;
				this.BoostRealseStorage = BoosterModule.lastReleaseRam;
			}
			else
			{
				this.IniBoostFigures();
			}
			// The state subscription comes before the progress subscription; both happen only
			// after the initial figures are set or their async count has started.
			this.SubscribeBoostTaskStateChangedEvent();
			this.SubscribeBoostProcessChangedEvent();
		}

		/// <summary>
		/// calculate the ini count from the list of the service, windows service, non windows service, and other.
		/// </summary>
		private async void IniBoostFigures()
		{
			// The count restarts from zero and grows as each list arrives. Each list is counted
			// separately, so one failing lookup is only logged and does not drop the others.
			BoostItemCount = 0;
			try
			{
				var boostProcesses = await this.service.GetProcesses();
				foreach (var boostProcess in boostProcesses)
				{
					if (boostProcess.NeedBoost)
					{
						BoostItemCount++;
					}
				}
			}
			catch (Exception ex)
			{
				LogService.Error("GetProcesses" + ex.Message + ex.StackTrace);
			}

			try
			{
				var boostWindowsServices = await this.service.GetServices();
				foreach (var boostWindowsService in boostWindowsServices)
				{
					if (boostWindowsService.NeedBoost)
					{
						BoostItemCount++;
					}
				}
			}
			catch (Exception ex)
			{
				LogService.Error("GetServices" + ex.Message + ex.StackTrace);
			}

			try
			{
				var boostNonWindowsServices = await service.GetNonWindowsServices();
				foreach (var boostNonWindowsService in boostNonWindowsServices)
				{
					if (boostNonWindowsService.NeedBoost)
					{
						BoostItemCount++;
					}
				}
			}
			catch (Exception ex)
			{
				LogService.Error("GetNonWindowsServices" + ex.Message + ex.StackTrace);
			}

			try
			{
				var boostOthers = await this.service.GetOtherBoostItems();
				foreach (var boostOther in boostOthers)
				{
					if (boostOther.NeedBoost)
					{
						BoostItemCount++;
					}
				}
			}
			catch (Exception ex)
			{
				LogService.Error("GetOtherBoostItems" + ex.Message + ex.StackTrace);
			}
		}

		/// <summary>
		/// subscribe event.
		/// </summary>
		private void SubscribeBoostProcessChangedEvent()
		{
			EventService.GetEvent<BoostProcessChangedEvent>().Subscribe(this.OnBoostProcessChanged);
		}

		/// <summary>
		/// unsubscribe event.
		/// </summary>
		private void UnSubscribeBoostProcessChangedEvent()
		{
			EventService.GetEvent<BoostProcessChangedEvent>().Unsubscribe(this.OnBoostProcessChanged);
		}

		/// <summary>
		/// event handle.
		/// </summary>
		/// <param name="e">event data</param>
		private void OnBoostProcessChanged(BoostProcessData e)
		{
			// Progress events in any state other than InProgress or Restoring are ignored. This
			// handler is subscribed without a thread option, so it may run off the UI thread.
			if (this.BoostState == TaskStates.Processing)
			{
				this.BoostRealseStorage = e.FreedRAM;
				// The freed RAM is kept on the module so a popup opened later during restoring can
				// still show it.
				BoosterModule.lastReleaseRam = e.FreedRAM;

				// With no items counted, which happens when none need boosting, every list lookup
				// failed, or the async count has not finished, the service's own optimized count
				// is shown instead.
				if (this.BoostItemCount == 0)
				{
					this.BoostedItemCount = e.CurrentOptimizedProcessesCount;
				}
				else
				{
					// Done items are derived from the main progress rather than counted. With 37
					// items at 40 percent, 37 / 100.0 * 40 = 14.8, truncated to 14; the 100.0
					// keeps the division from truncating to zero first.
					this.BoostedItemCount = (int)(this.BoostItemCount / 100.0 * e.MainProgress);
				}

				this.BoostProgress = e.MainProgress;
			}
			else if (this.BoostState == TaskStates.Restoring)
			{
				// While restoring, the bar runs backwards, so progress 30 shows as 70, and the
				// figures stay on the last boost's results.
				this.BoostProgress = 100 - e.MainProgress;
				this.BoostRealseStorage = BoosterModule.lastReleaseRam;
				this.BoostedItemCount = BoosterModule.lastItemsCount;
			}
		}

		/// <summary>
		/// subscribe the event for the boost task's state.
		/// </summary>
		private void SubscribeBoostTaskStateChangedEvent()
		{
			// State changes are marshalled to the UI thread because they may close the popup.
			EventService.GetEvent<BoostTaskStateChangedEvent>().Subscribe(this.OnBoostTaskStateChanged, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.UIThread);
		}

		/// <summary>
		/// unsubscribe.
		/// </summary>
		private void UnSubscribeBoostTaskStateChangedEvent()
		{
			EventService.GetEvent<BoostTaskStateChangedEvent>().Unsubscribe(this.OnBoostTaskStateChanged);
		}

		/// <summary>
		/// event handle for boost task's state event.
		/// </summary>
		/// <param name="e">state of boosting</param>
		private void OnBoostTaskStateChanged(TaskStates e)
		{
			this.BoostState = e;
			if (this.BoostState == TaskStates.Ready || this.BoostState == TaskStates.Completed)
			{
				// Listeners are told of the final state before the delayed close begins.
				this.RaiseStateChanged(e);
				this.CloseInner();
			}
		}


		/// <summary>
		/// close popup confirm view asynchronously.
		/// </summary>
		private async void CloseInner()
		{
			// Both Initialize and OnBoostTaskStateChanged can call this, so only the first call
			// proceeds; the flag is never cleared, so a closing popup stays closing.
			if (this._isDuringClose)
			{
				return;
			}

			this._isDuringClose = true;
			// The close is delayed 1200 ms so the final state and figures stay visible briefly;
			// the flag is set before the await so a second Finish or Failed arriving during the
			// wait does not start another close.
			await Task.Delay(1200);

			if (this.FinishInteraction != null)
			{
				this.FinishInteraction();
			}
		}
		#endregion
	}
}
