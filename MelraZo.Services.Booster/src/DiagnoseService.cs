/*
 * Wraps a native diagnosis library behind an async service. Start, Stop and Dispose each first
 * await Init, which loads the native module once with a crash callback and a progress callback.
 * Each then runs its native call on a pool thread and turns a nonzero status into a logged
 * exception. During a diagnosis, the library reports items through a callback: they are stored in
 * a locked list and published as events, while progress percentages are republished separately.
 * Start sets Processing before the native run and Completed after it, publishing each change.
 * GetCurrentMessages hands out a copy, so callers can read while items still arrive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Booster;
using MelraZo.Interfaces.Booster.Event;
using MelraZo.Interfaces.Booster.Model;

namespace MelraZo.Services.Booster
{
	/// <summary>
	/// With a shared creation policy the container hands every importer the same instance, so the
	/// init flag, state and message list are common to all of them.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof(IDiagnoseService))]
	public class DiagnoseService : BoostServiceBase, IDiagnoseService
	{
		private object initObj = new object();

		private TaskStates state;

		private bool isInit;

		private object syncObj = new object();

		/// <summary>
		/// Created once in the constructor and kept in fields, so the delegate instances handed to
		/// the library stay referenced by this object rather than being temporaries.
		/// </summary>
		private ReportDiagnoseItemCallback _reportDiagnoseItemCallback;

		private ProgressChangedCallback _diagnoseProgressChangedCallback;

		/// <summary>
		/// Written by the item callback and read by GetCurrentMessages, both under syncObj; emptied
		/// at the start of each run.
		/// </summary>
		private List<DiagnoseItem> messages;

		public DiagnoseService()
		{
			_reportDiagnoseItemCallback = OnReportDiagnoseItemCallback;
			_diagnoseProgressChangedCallback = OnReportDiagnoseProgress;
			messages = new List<DiagnoseItem>();
		}

		public TaskStates GetState()
		{
			return state;
		}

		public async Task Start()
		{
			if (await Init())
			{
				// Drops the items of the previous run before a new one begins.
				messages.Clear();
				SetState(TaskStates.Processing);
				try
				{
					NativeOperateResult val = await Task.Run(() => StartDiagnose(_reportDiagnoseItemCallback));
					// Zero means success; any other status is thrown, caught and logged below, and
					// finally still sets Completed, so a failed run also ends in Completed.
					if ((int)val != 0)
					{
						throw new Exception(val.ToString());
					}
				}
				catch (Exception ex)
				{
					LogService.Error("Start failed:" + ex.Message + ex.StackTrace, "Start", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Services\\MelraZo.Services.Booster\\DiagnoseService.cs", 71);
				}
				finally
				{
					SetState(TaskStates.Completed);
				}
			}
			else
			{
				LogService.Error("Start failed: not init", "Start", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Services\\MelraZo.Services.Booster\\DiagnoseService.cs", 80);
			}
		}

		public async Task Stop()
		{
			if (await Init())
			{
				try
				{
					NativeOperateResult val = await Task.Run(() => StopDiagnose());
					if ((int)val != 0)
					{
						throw new Exception(val.ToString());
					}
				}
				catch (Exception ex)
				{
					LogService.Error("Stop failed:" + ex.Message + ex.StackTrace, "Stop", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Services\\MelraZo.Services.Booster\\DiagnoseService.cs", 101);
					// Unlike Start, a failure here is rethrown after logging, so the caller sees
					// it.
					throw ex;
				}
			}
			else
			{
				LogService.Error("Stop failed: not init", "Stop", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Services\\MelraZo.Services.Booster\\DiagnoseService.cs", 107);
			}
		}

		public List<DiagnoseItem> GetCurrentMessages()
		{
			// The copy is filled under the lock, so items added later by the callback never appear
			// in the returned list.
			List<DiagnoseItem> list = new List<DiagnoseItem>();
			lock (syncObj)
			{
				foreach (DiagnoseItem message in messages)
				{
					list.Add(message);
				}
				return list;
			}
		}

		public async void Dispose()
		{
			if (await Init())
			{
				try
				{
					NativeOperateResult val = await Task.Run(() => FreeModule());
					if ((int)val != 0)
					{
						throw new Exception(val.ToString());
					}
				}
				catch (Exception ex)
				{
					LogService.Error("Dispose failed:" + ex.Message + ex.StackTrace, "Dispose", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Services\\MelraZo.Services.Booster\\DiagnoseService.cs", 141);
					throw ex;
				}
			}
			else
			{
				LogService.Error("Dispose failed: not init", "Dispose", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Services\\MelraZo.Services.Booster\\DiagnoseService.cs", 147);
			}
		}

		private Task<bool> Init()
		{
			// Double-checked: the outer test skips the lock once loaded, and the inner test stops
			// two concurrent first calls from both calling InitModule. On a nonzero status or an
			// exception, isInit stays false and the next call tries again.
			return Task.Run(delegate
			{
				if (!isInit)
				{
					lock (initObj)
					{
						if (!isInit)
						{
							try
							{
								if ((int)InitModule(_nativeDllCrashedCallback, _diagnoseProgressChangedCallback) == 0)
								{
									isInit = true;
								}
							}
							catch (Exception ex)
							{
								LogService.Error("InitModule failed:" + ex.Message + ex.StackTrace, "Init", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Services\\MelraZo.Services.Booster\\DiagnoseService.cs", 174);
							}
						}
					}
				}
				return isInit;
			});
		}

		private NativeOperateResult InitModule(NativeDllCrashedCallback crashedCallBack, ProgressChangedCallback progressChangedCallback)
		{
			return UtilityHelper.ConvertToStatusCode(DiagnoseLib.InitModule(crashedCallBack, progressChangedCallback));
		}

		private NativeOperateResult FreeModule()
		{
			return UtilityHelper.ConvertToStatusCode(DiagnoseLib.FreeModule());
		}

		private NativeOperateResult StartDiagnose(ReportDiagnoseItemCallback reportDiagnoseItemCallback)
		{
			return UtilityHelper.ConvertToStatusCode(DiagnoseLib.StartDiagnose(reportDiagnoseItemCallback));
		}

		private NativeOperateResult StopDiagnose()
		{
			return UtilityHelper.ConvertToStatusCode(DiagnoseLib.StopDiagnose());
		}

		private void SetState(TaskStates state)
		{
			// The field is set before the event, so handlers that call GetState see the new value.
			this.state = state;
			RaiseStateChangedEvent(state);
		}

		private void RaiseMessageNoticedEvent(DiagnoseItem item)
		{
			EventService.GetEvent<DiagnoseMessageNoticedEvent>()?.Publish(item);
		}

		private void RaiseProcessChangedEvent(double process)
		{
			EventService.GetEvent<DiagnoseProcessChangedEvent>()?.Publish(process);
		}

		private void RaiseStateChangedEvent(TaskStates state)
		{
			EventService.GetEvent<DiagnoseTaskStateChangedEvent>()?.Publish(state);
		}

		private void OnReportDiagnoseItemCallback(string langCode, string value, string itemId, string parentId)
		{
			DiagnoseItem item = new DiagnoseItem
			{
				ID = itemId,
				LangCode = langCode,
				ParentID = parentId,
				Value = value
			};
			// The item is added under the lock but published after it, so event handlers never run
			// while syncObj is held.
			lock (syncObj)
			{
				messages.Add(item);
			}
			RaiseMessageNoticedEvent(item);
		}

		private void OnReportDiagnoseProgress(int progressPercentage)
		{
			// The integer percentage, e.g. 40, is published as the double 40.0.
			RaiseProcessChangedEvent(progressPercentage);
		}
	}
}
