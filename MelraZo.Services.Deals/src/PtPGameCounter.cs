/*
 * Tracks game sessions for a paid-to-play reward, one item per entry ID, and reports them to a
 * deals service in the background. GameStart records a session, and GameEnd moves it toward a
 * reward claim. Start promotes sessions that were unsupported once their entry ID appears among
 * the supported games. Each call that changes state then calls SaveState and CommunicateToServer,
 * which sends start, end or claim requests according to each item's state. Items change state only
 * by compare-and-swap, so of two racing callers only one can win a given transition.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Interfaces.Deals.Modes;
using MelraZo.Interfaces.Games.Models;

namespace MelraZo.Services.Deals
{
	public class PtPGameCounter
	{
		private IDealsService _dealsService;

		/// <summary>
		/// Read once into a local by each method, so a method works with one consistent reference.
		/// </summary>
		private PaidToPlayInfo _ptpInfo;
		/// <summary>
		/// Used as its own lock object for every read in this class.
		/// </summary>
		private List<PaidGame> _supportedGames;

		/// <summary>
		/// Keyed by entry ID, so each game entry has at most one live session.
		/// </summary>
		private ConcurrentDictionary<Guid, PtPGameCounterItem> _items;

		/// <summary>
		/// 1 while a background pass over the items is running, 0 otherwise; set by
		/// compare-exchange and cleared in a finally block.
		/// </summary>
		private int _communicating;
		private int _saving;

		/// <summary>
		/// Every public entry point returns at once when this is 1.
		/// </summary>
		private int _disposed = 0;

		public PtPGameCounter()
		{
			this._dealsService = IocService.GetInstance<IDealsService>();

			this._supportedGames = new List<PaidGame>();
			this._items = new ConcurrentDictionary<Guid, PtPGameCounterItem>();
		}

		public event EventHandler ClaimStart;
		public event EventHandler ClaimEnd;

		public void GameStart(
			string gameName,
			Guid entryID,
			GamePlatforms platform)
		{
			if (Volatile.Read(ref this._disposed) == 1)
			{
				return;
			}

			int rewardID = 0;
			// Without PtP info the reward ID stays 0, and the item then stays Unsupported.
			PaidToPlayInfo ptpInfo = this._ptpInfo;
			if (ptpInfo == null)
			{
				LogService.Warn("Lack of PtP information.");
			}
			else
			{
				rewardID = ptpInfo.ID;
			}

			PaidGame ptpGame = null;
			lock (this._supportedGames)
			{
				ptpGame = this._supportedGames.FirstOrDefault(p => p.GMSIDEx.Contains(entryID));
			}
			if (ptpGame == null)
			{
				LogService.Warn($"Not found PtPGame for Game({gameName}, {entryID})");
			}

			var item = new PtPGameCounterItem()
			{
				Name		= gameName,
				Platform	= platform,
				
				EntryID		= entryID,
				SessionID	= Guid.NewGuid(),
				RewardID	= rewardID,

				PtPGame		= ptpGame
			};

			// The item is not yet in the dictionary, so moving it from its initial Unsupported
			// state cannot race.
			if (item.PtPGame != null
				&& item.RewardID != 0)
			{
				item.TrySetState(PtPGameCounterItemStates.ReadyToSendStart, PtPGameCounterItemStates.Unsupported);
			}
			// A duplicate entry ID keeps the first session and returns without saving or
			// communicating.
			if (this._items.TryAdd(entryID, item))
			{
				LogService.Info($"Add game start:name={gameName}, entryID={entryID}, sessionID={item.SessionID}");
			}
			else
			{
				LogService.Info($"Game areadly started:name={gameName}, entryID={entryID}");
				return;
			}

			this.SaveState();
			this.CommunicateToServer();
		}

		public void GameEnd(Guid entryID)
		{
			if (Volatile.Read(ref this._disposed) == 1)
			{
				return;
			}

			PtPGameCounterItem item;
			if (!this._items.TryGetValue(entryID, out item))
			{
				LogService.Warn($"Not found game start record:{entryID}");
				return;
			}

			// These checks rely on the numeric order of the state enum: states up to
			// SendStartFailed never got a start through, and states from ReadyToClaim on are
			// already claiming.
			var state = item.GetState();
			if (state == PtPGameCounterItemStates.Unsupported)
			{
				this._items.TryRemove(entryID, out item);
				LogService.Warn($"Not support game: {item}");
				return;
			}
			if (state <= PtPGameCounterItemStates.SendStartFailed)
			{
				this._items.TryRemove(entryID, out item);
				LogService.Warn($"Game is out time to send start: {item}");
				return;
			}
			if (state >= PtPGameCounterItemStates.ReadyToClaim)
			{
				LogService.Warn($"Game already in claim process: {item}");
				return;
			}

			// Fails if another thread changed the state after GetState read it, which leaves that
			// thread's change in place.
			if (!item.TrySetState(PtPGameCounterItemStates.ReadyToClaim, state))
			{
				LogService.Warn($"Change game state to ReadyToClaim failed: {item}");
				return;
			}
			LogService.Info($"Set game ready to claim: {item}");

			item.IsClaimAsGameEnd = true;
			item.ExpectClaimTime = DateTime.Now;

			this.SaveState();
			this.CommunicateToServer();
		}

		public void Start()
		{
			if (Volatile.Read(ref this._disposed) == 1)
			{
				return;
			}

			PaidToPlayInfo ptpInfo = this._ptpInfo;
			if (ptpInfo == null)
			{
				LogService.Warn("PtPInfo is null, can not start.");
				return;
			}

			// Flattens all supported entry IDs under the lock, so the item loop below runs without
			// holding it.
			var supportedIDs = new List<Guid>();
			lock (this._supportedGames)
			{
				this._supportedGames.ForEach(g =>
				{
					supportedIDs.AddRange(g.GMSIDEx);
				});
			}

			var needSave = false;
			foreach (PtPGameCounterItem item in this._items.Values)
			{
				var state = item.GetState();

				// Only an item that is Unsupported and whose entry ID is now supported is
				// promoted.
				if (state != PtPGameCounterItemStates.Unsupported
					|| !supportedIDs.Contains(item.EntryID))
				{
					continue;
				}

				if (!item.TrySetState(PtPGameCounterItemStates.ReadyToSendStart, state))
				{
					LogService.Info($"Game change to ready to send start failed: {item}");
					continue;
				}
				LogService.Info($"Game ready to send start: {item}");

				needSave = true;
			}

			if (needSave)
			{
				this.SaveState();
				this.CommunicateToServer();
			}
		}

		public void End()
		{
		}

		#region Inner

		/// <summary>
		/// Only a quick check; InnerCommunicateToServer takes the flag itself, so two queued runs
		/// cannot both proceed.
		/// </summary>
		private async void CommunicateToServer()
		{
			if (Volatile.Read(ref this._communicating) != 0)
			{
				return;
			}

			await Task.Run((Action)this.InnerCommunicateToServer);
		}
		private async void InnerCommunicateToServer()
		{
			// Takes the flag atomically: a second caller sees 1 and returns.
			if (Interlocked.CompareExchange(ref this._communicating, 1, 0) != 0)
			{
				return;
			}

			try
			{
				var again = true;
				while (again)
				{
					again = false;

					// ConcurrentDictionary.Keys is a snapshot, so entries added during the pass
					// wait for a later call, and removed ones are skipped by TryGetValue.
					var keys = this._items.Keys;
					foreach (Guid entryID in keys)
					{
						PtPGameCounterItem item;
						if (!this._items.TryGetValue(entryID, out item))
						{
							continue;
						}

						switch (item.GetState())
						{
							case PtPGameCounterItemStates.ReadyToSendStart:
							case PtPGameCounterItemStates.SendStartFailed:
							{
								// Start and end reports differ only in the first boolean argument,
								// true for start and false for end.
								await this._dealsService.SendGameLaunchDataAsync(
									item.Name,
									item.EntryID,
									item.GetPlatformString(),
									item.SessionID,
									true,
									true);
							}
							break;
							case PtPGameCounterItemStates.ReadyToSendEnd:
							case PtPGameCounterItemStates.SendEndFailed:
							{
								await this._dealsService.SendGameLaunchDataAsync(
									item.Name,
									item.EntryID,
									item.GetPlatformString(),
									item.SessionID,
									false,
									true);
							}
							break;
							case PtPGameCounterItemStates.ReadyToClaim:
							case PtPGameCounterItemStates.ClaimFailed:
							{
								await this._dealsService.ClaimGameLaunchRewardAsync(
									item.RewardID,
									item.SessionID,
									null,
									item.IsClaimAsGameEnd);
							}
							break;
						}
					}
				}

			}
			catch (Exception ex)
			{
				// One failed request ends the whole pass, and the flag is still cleared in finally
				// so a later call can retry.
				LogService.Warn($"Communicate to server failed: {ex}");
			}
			finally
			{
				Volatile.Write(ref this._communicating, 0);
			}
		}
		#endregion

		private void SaveState()
		{
		}
	}

	/// <summary>
	/// Holds one game session's identity, timing and state.
	/// </summary>
	class PtPGameCounterItem
	{
		/// <summary>
		/// Kept as an int so Interlocked and Volatile can operate on it; a new item starts as
		/// Unsupported.
		/// </summary>
		private int _state;
		private List<PaidZSilver> _zsilvers;

		public PtPGameCounterItem()
		{
			this.Platform = GamePlatforms.NotReadyOrInstalled;
			this.StartTime = DateTime.MinValue;
			this.ExpectClaimTime = DateTime.MinValue;

			this._state = (int)PtPGameCounterItemStates.Unsupported;
			this._zsilvers = new List<PaidZSilver>();
		}

		public int RewardID
		{
			get;
			set;
		}
		public string Name
		{
			get;
			set;
		}
		public GamePlatforms Platform
		{
			get;
			set;
		}
		public Guid EntryID
		{
			get;
			set;
		}
		public Guid SessionID
		{
			get;
			set;
		}
		public Guid? NewSessionID
		{
			get;
			set;
		}
		public DateTime StartTime
		{
			get;
			set;
		}
		public DateTime ExpectClaimTime
		{
			get;
			set;
		}
		public bool IsClaimAsGameEnd
		{
			get;
			set;
		}
		public bool IsPreviousIdleStateSendFailed
		{
			get;
			set;
		}
		public bool IsPreviousAppRun
		{
			get;
			set;
		}
		public List<PaidZSilver> ZSilvers
		{
			get;
			private set;
		}
		public PaidGame PtPGame
		{
			get;
			set;
		}

		public PtPGameCounterItemStates GetState()
		{
			return (PtPGameCounterItemStates)Volatile.Read(ref this._state);
		}
		/// <summary>
		/// Succeeds only if the current state equals oldValue, e.g. (ReadyToClaim, ReadyToSendEnd)
		/// on an item that is already ClaimFailed returns false and changes nothing.
		/// </summary>
		public bool TrySetState(PtPGameCounterItemStates newValue, PtPGameCounterItemStates oldValue)
		{
			return Interlocked.CompareExchange(
				ref this._state,
				(int)newValue,
				(int)oldValue) == (int)oldValue;
		}

		/// <summary>
		/// Returns a copy taken under the lock, so callers can iterate while other threads add or
		/// clear.
		/// </summary>
		public List<PaidZSilver> GetZSilvers()
		{
			lock (this._zsilvers)
			{
				return this._zsilvers.ToList();
			}
		}
		public PaidZSilver GetLastZSilver()
		{
			lock (this._zsilvers)
			{
				return this._zsilvers.LastOrDefault();
			}
		}
		public void AddZSilver(PaidZSilver zsilver)
		{
			lock (this._zsilvers)
			{
				this._zsilvers.Add(zsilver);
			}
		}
		public void ClearZSilvers()
		{
			lock (this._zsilvers)
			{
				this._zsilvers.Clear();
			}
		}

		/// <summary>
		/// NotReadyOrInstalled and FromGamecast map to an empty string, and any other platform maps
		/// to its enum name.
		/// </summary>
		public string GetPlatformString()
		{
			switch (this.Platform)
			{
				case GamePlatforms.NotReadyOrInstalled:
				case GamePlatforms.FromGamecast:
				{
					return string.Empty;
				}
			}

			return this.Platform.ToString();
		}

		/// <summary>
		/// True once 48 hours or more have passed: with ExpectClaimTime at 10:00, exactly two days
		/// later the difference equals 48h, which is not less, so it counts as expired; the
		/// MinValue default is expired at once.
		/// </summary>
		public bool IsClaimTimeExpired()
		{
			if (DateTime.Now - this.ExpectClaimTime < TimeSpan.FromHours(48.0))
			{
				return false;
			}

			return true;
		}
		/// <summary>
		/// An unset StartTime cannot claim, and neither can a game started less than a minute ago:
		/// 30 seconds gives false, 90 seconds gives true.
		/// </summary>
		public bool IsLaunchTimeCanClaim()
		{
			if (this.StartTime == DateTime.MinValue)
			{
				return false;
			}

			if (DateTime.Now - this.StartTime < TimeSpan.FromMinutes(1.0))
			{
				return false;
			}

			return true;
		}

		public override string ToString()
		{
			return $"{{Name:{this.Name}, Platform:{this.Platform}, EntryID:{this.EntryID}, SessionID:{this.SessionID}, RewardID:{this.RewardID}, StartTime:{this.StartTime}, ExpectClaimTime:{this.ExpectClaimTime}}}";
		}
	}

	public class PtPZSilverRateManager
	{
	}
}
