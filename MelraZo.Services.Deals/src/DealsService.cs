/*
 * Client for a deals web API that signs each request, sends it and turns the JSON reply into
 * models or typed errors. Every call builds a signed GET through CreateRequest, sends it on one
 * shared HttpClient and rejects any non-200 status. It then parses the body on the thread pool and
 * requires Code 1 (claims also accept -7) before mapping fields. InitializeAsync runs Login, which
 * loads user settings, exchange rates and a server-time anchor; CreateRequest stamps requests from
 * that anchor and GetServerTime estimates from it. A server code of 10005 starts a background
 * refresh of the anchor, while user settings, the region config and playtime reward data are
 * cached in memory, on disk and in a GameLaunchRecorder.
 */
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json.Linq;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Deals;
using MelraZo.Interfaces.Deals.Events;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Interfaces.Deals.Modes;
using MelraZo.Services.Deals.Common;
using MelraZo.Services.Deals.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Ixtelin.Common.Storage;

namespace MelraZo.Services.Deals
{
	/// <summary>
	/// Exported to MEF with a shared creation policy, so the container hands every importer the
	/// same instance and therefore the same caches, time anchor and HttpClient.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof(IDealsService))]
	public class DealsService : IDealsService, IDisposable
	{
		#region Flield

		/// <summary>
		/// Unix epoch in UTC; CreateRequest subtracts it from _serverTimeBase to turn the server
		/// time into whole seconds since 1970.
		/// </summary>
		private readonly DateTime _utcTimeBase = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		/// <summary>
		/// Server time from the last successful Login or GetServerTimeAsync; DateTime.MinValue
		/// means no anchor yet, which makes CreateRequest skip the "time" parameter and start a
		/// refresh.
		/// </summary>
		private DateTime _serverTimeBase = DateTime.MinValue;
		/// <summary>
		/// Local clock reading taken at the same moment as _serverTimeBase; the elapsed time since
		/// it is added to the server time to estimate the current server time.
		/// </summary>
		private DateTime _localTimeBase = DateTime.MinValue;
		private IAccountService _accountService;
		private HttpClient _httpClient;
		private string _server;
		private string _apiVersion;
		/// <summary>
		/// Token for the current InitializeAsync run; a newer run, Uninitialize or Dispose
		/// overwrites it so a Login still in flight knows its result is stale.
		/// </summary>
		private long _initCode;
		/// <summary>
		/// Set only from heartbeat replies, so it stays null until the first SendHeartbeatAsync
		/// succeeds.
		/// </summary>
		private PaidToPlayInfo _ptpInfoMemoryCache;
		/// <summary>
		/// Filled either from a heartbeat reply or lazily from the PtPInfoCache.json file on disk.
		/// </summary>
		private PaidToPlayInfo _ptpInfoLocalCache;
		private GameLaunchRecorder _gameLaunchRecorder;
		/// <summary>
		/// Set while Login or GetServerTimeAsync is running so InvalidServerTime does not start a
		/// second, overlapping time fetch.
		/// </summary>
		private bool _isDuringGetServerTime;
		private DealsConfig _config;
		private DealsServiceStatuses _status;
		private UserSettings _currentUserSettings;
		/// <summary>
		/// Several ISO codes share a display symbol (USD, CAD and AUD all map to "$"; CNY and JPY
		/// to "¥"), so the mapping cannot be reversed.
		/// </summary>
		private Dictionary<string, string> _isoCurrencySymbolToCurrencySymbol = new Dictionary<string, string>();
		private Dictionary<string, string> _regionToISOCurrencySymbol = new Dictionary<string, string>();
		/// <summary>
		/// The same list instance is exposed by ExchangeRates; Login clears and refills it, so
		/// callers holding a reference see the new rates.
		/// </summary>
		private List<ExchangeRate> _exchangeRates = new List<ExchangeRate>();

		#endregion

		#region Constructor

		[ImportingConstructor]
		public DealsService(IAccountService accountService)
		{
			// Server base URL and API version are read once here; CreateRequest builds every URL
			// and "r" route from these copies.
			var settings = Properties.Settings.Default;
			_server = settings.Server;
			_apiVersion = settings.APIVersion;
			_config = DealsConfig.Instance;
			_accountService = accountService;
			// GZip and Deflate replies are decompressed by the handler, so ReadAsStringAsync
			// always returns plain JSON text.
			_httpClient = new HttpClient(new HttpClientHandler()
			{
				AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
			});
			// Keys are uppercase ISO codes; GetCurrencySymbol uppercases its input before the
			// lookup.
			_isoCurrencySymbolToCurrencySymbol.Add("USD", "$");
			_isoCurrencySymbolToCurrencySymbol.Add("CAD", "$");
			_isoCurrencySymbolToCurrencySymbol.Add("GBP", "£");
			_isoCurrencySymbolToCurrencySymbol.Add("RUB", "₽");
			_isoCurrencySymbolToCurrencySymbol.Add("EUR", "€");
			_isoCurrencySymbolToCurrencySymbol.Add("NOK", "kr");
			_isoCurrencySymbolToCurrencySymbol.Add("BRL", "R$");
			_isoCurrencySymbolToCurrencySymbol.Add("AUD", "$");
			_isoCurrencySymbolToCurrencySymbol.Add("CNY", "¥");
			_isoCurrencySymbolToCurrencySymbol.Add("JPY", "¥");
			// Keys are uppercase two-letter regions, while SaveConfig stores regions in lowercase;
			// GetISOCurrencySymbolFromRegion uppercases before looking up.
			_regionToISOCurrencySymbol.Add("US", "USD");
			_regionToISOCurrencySymbol.Add("CA", "CAD");
			_regionToISOCurrencySymbol.Add("GB", "GBP");
			_regionToISOCurrencySymbol.Add("RU", "RUB");
			_regionToISOCurrencySymbol.Add("FR", "EUR");
			_regionToISOCurrencySymbol.Add("DE", "EUR");
			_regionToISOCurrencySymbol.Add("IT", "EUR");
			_regionToISOCurrencySymbol.Add("NO", "NOK");
			_regionToISOCurrencySymbol.Add("ES", "EUR");
			_regionToISOCurrencySymbol.Add("BR", "BRL");
			_regionToISOCurrencySymbol.Add("AU", "AUD");
			_regionToISOCurrencySymbol.Add("CN", "CNY");
			_regionToISOCurrencySymbol.Add("JP", "JPY");
			// The recorder receives this service, so the claim-state methods further down simply
			// delegate to it.
			_gameLaunchRecorder = new GameLaunchRecorder(this);
			_currentUserSettings = new UserSettings();
			// Until Login replaces _currentUserSettings, the only populated value is the region
			// saved in the config.
			_currentUserSettings.Region = _config.Region;
		}

		#endregion

		#region Property

		public DealsServiceStatuses Status
		{
			get { return _status; }
			private set
			{
				// Publishes the status-changed event only when the value actually changes, so
				// assigning the same status twice raises nothing.
				if (_status == value) return;
				_status = value;
				EventService.GetEvent<DealsServiceStatusChangedEvent>().Publish(value);
			}
		}

		public List<ExchangeRate> ExchangeRates
		{
			get { return _exchangeRates; }
		}

		public UserSettings CurrentUserSettings
		{
			get { return _currentUserSettings; }
		}

		public GameLaunchRecorder GameLaunchRecorder
		{
			get { return _gameLaunchRecorder; }
		}

		#endregion

		#region Public Method

		/// <summary>
		/// 初始化Deals服务
		/// </summary>
		public async Task InitializeAsync()
		{
			// Ticks of the current time act as a unique token; if Uninitialize or another
			// InitializeAsync changes _initCode during the await, this run stops without touching
			// Status.
			long initCode = _initCode = DateTime.Now.Ticks;
			try
			{
				Status = DealsServiceStatuses.Initializing;
				await Login();
				// A stale run returns quietly here, so it does not overwrite the status set by
				// whoever replaced the token.
				if (initCode != _initCode) return;
				Status = DealsServiceStatuses.Initialized;
			}
			catch
			{
				// On failure the status is reset to None only if this run is still current, and
				// the exception is rethrown either way.
				if (initCode == _initCode)
					Status = DealsServiceStatuses.None;
				throw;
			}
		}

		public void Uninitialize()
		{
			// Zeroing the token makes any InitializeAsync still awaiting Login skip setting
			// Initialized, so Disposing is not overwritten afterwards.
			_initCode = 0;
			Status = DealsServiceStatuses.Disposing;
		}

		/// <summary>
		/// 获取本地时间近似的云端时间，注意不是服务器点请求返回时间，而是估算时间。
		/// </summary>
		/// <returns></returns>
		public DateTime GetServerTime()
		{
			// Converts the UTC anchor to local time and adds the local time elapsed since the
			// anchor; for example, an anchor of 12:00 UTC in a UTC+8 zone with 5 minutes elapsed
			// gives 20:05.
			if (_serverTimeBase != DateTime.MinValue)
				return TimeZoneInfo.ConvertTimeFromUtc(_serverTimeBase, TimeZoneInfo.Local) + (DateTime.Now - _localTimeBase);
			// Without an anchor the local clock is returned unchanged.
			return DateTime.Now;
		}

		/// <summary>
		/// 获取服务器时间
		/// </summary>
		/// <returns>服务器时间</returns>
		public async Task<DateTime> GetServerTimeAsync()
		{
			DateTime serverTime = DateTime.MinValue;
			try
			{
				// Raised before CreateRequest, because CreateRequest calls InvalidServerTime when
				// no anchor exists; with the flag set, that nested call returns at once instead of
				// recursing into this method.
				_isDuringGetServerTime = true;

				var request = CreateRequest("getServerTime", HttpMethod.Get, null, null);

				HttpResponseMessage response;
				string content;
				try
				{
					// Transport failures such as DNS errors, timeouts or resets are wrapped as
					// request errors together with the request.
					response = await _httpClient.SendAsync(request);
					content = await response.Content.ReadAsStringAsync();
				}
				catch (Exception ex)
				{
					throw ExceptionFactory.CreateRequestError(ex, request);
				}
				// Any non-200 status is rejected with the body attached, before any JSON parsing
				// is tried.
				if (response.StatusCode != HttpStatusCode.OK)
					throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
				try
				{
					// Parsing runs on the thread pool; a DealsServerException from CheckServerCode
					// reaches the first catch, and any other failure, such as bad JSON or a
					// missing field, is wrapped as a JSON format error.
					await Task.Run(() =>
					{
						var jObj = JObject.Parse(content);
						CheckServerCode(jObj, request);
						serverTime = jObj["ServerTime"].ToDateTime();
					});
				}
				catch (DealsServerException serverEx)
				{
					// Gives the 10005 code a chance to start an anchor refresh before the server
					// error reaches the caller.
					TryFixServerError(serverEx);
					throw serverEx;
				}
				catch (Exception ex)
				{
					throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
				}

				// Both halves of the anchor are updated together only after a fully successful
				// parse, so a failed call leaves the previous anchor in place.
				_serverTimeBase = serverTime;
				_localTimeBase = DateTime.Now;
			}
			finally
			{
				// Cleared in every case, including failures, so later 10005 errors can start a new
				// refresh.
				_isDuringGetServerTime = false;
			}
			return serverTime;
		}

		/// <summary>
		/// 获取用户设置
		/// </summary>
		/// <returns>UserSettings</returns>
		public async Task<UserSettings> GetUserSettingsAsync()
		{
			var request = CreateRequest("getUserSetting", HttpMethod.Get, null, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			UserSettings settings = null;
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
					settings = ModelConverter.JsonToUserSettings(jObj);
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
			// The cache keeps a clone, so the caller can change the returned object without
			// affecting cached settings; SaveConfig then persists the region and may raise the
			// region-changed event.
			_currentUserSettings = settings.Clone();
			SaveConfig();
			return settings;
		}

		/// <summary>
		/// 设置用户相关配置，包括:
		/// 1.订阅愿望单(IsSubscribeWishlistNotification)
		/// 2.订阅邮件(IsSubscribeNewsletter)
		/// 3.游戏库同步到服务端(IsSync)
		/// 4.愿望单默认显示(Wishlist)
		/// </summary>
		/// <param name="userSettings">UserSettings</param>
		public async Task SetUserSettingsAsync(UserSettings userSettings)
		{
			if (userSettings == null)
				throw new ArgumentNullException("userSettings");
			var bodyPars = new Dictionary<string, object>();
			// Notice and newsletter flags are sent as 1 when on, while the disable* keys are
			// inverted; for example, IsSubscribeWishlistNotificationDiscount true sends
			// disablePriceDropped 0.
			bodyPars.Add("notice", userSettings.IsSubscribeWishlistNotification ? 1 : 0);
			bodyPars.Add("disablePriceDropped", userSettings.IsSubscribeWishlistNotificationDiscount ? 0 : 1);//降价警告
			bodyPars.Add("disableLastChance", userSettings.IsSubscribeWishlistNotificationPromotion ? 0 : 1);//促销警告
			bodyPars.Add("disableWaitOver", userSettings.IsSubscribeWishlistNotificationGameReleased ? 0 : 1);//游戏上市警告
			bodyPars.Add("receiveTime", userSettings.IsWishlistNotificationSendInstantly ? 0 : 1);//通知时间 0:即发送，1:次日发送
			bodyPars.Add("newsletter", userSettings.IsSubscribeNewsletter ? 1 : 0);
			bodyPars.Add("syncGames", userSettings.IsSyncLocalGames ? 1 : 0);
			bodyPars.Add("wishlistPolicy", userSettings.WishlistPrivacy == WishlistPrivacies.Public ? 1 : 0);//愿望单默认隐藏/显示
			// The dictionary goes in the URL-parameter slot, so these values travel in the query
			// string and are included in the signature.
			var request = CreateRequest("setUserSetting", HttpMethod.Get, bodyPars, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
			// The cached settings are changed only after the server has confirmed the update, so a
			// failed request leaves them as they were.
			if (_currentUserSettings == null)
			{
				_currentUserSettings = userSettings;
			}
			else//不需要反序列化下拉语言列表地域列表什么的，保留下来重用就可以，所以不能直接赋值
			{
				_currentUserSettings.IsSubscribeWishlistNotification = userSettings.IsSubscribeWishlistNotification;
				_currentUserSettings.IsSubscribeWishlistNotificationDiscount = userSettings.IsSubscribeWishlistNotificationDiscount;
				_currentUserSettings.IsSubscribeWishlistNotificationPromotion = userSettings.IsSubscribeWishlistNotificationPromotion;
				_currentUserSettings.IsSubscribeWishlistNotificationGameReleased = userSettings.IsSubscribeWishlistNotificationGameReleased;
				_currentUserSettings.IsWishlistNotificationSendInstantly = userSettings.IsWishlistNotificationSendInstantly;
				_currentUserSettings.IsSubscribeNewsletter = userSettings.IsSubscribeNewsletter;
				_currentUserSettings.IsSyncLocalGames = userSettings.IsSyncLocalGames;
				_currentUserSettings.WishlistPrivacy = userSettings.WishlistPrivacy;
			}
			// Only the region reaches the config file; the other copied settings stay in memory.
			SaveConfig();
		}

		/// <summary>
		/// 设置用户最后使用的语言
		/// </summary>
		/// <param name="languageTag">RcLangTag</param>
		public async Task SetUserLanguage(string languageTag)
		{
			if (string.IsNullOrEmpty(languageTag))
				throw new ArgumentException("languageTag can not be null or empty");
			// Turns the language tag into the server's own language value; the original tag is
			// what gets cached and published afterwards.
			var dealsLang = ModelConverter.LanguageTagToDealsLanguage(languageTag);
			var bodyPars = new Dictionary<string, object>();
			bodyPars.Add("language", dealsLang);
			var request = CreateRequest("setUserLastLanguage", HttpMethod.Get, bodyPars, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
				});
				// The cache update and SaveConfig sit inside the try, so an exception from
				// SaveConfig is reported as a JSON format error.
				if (_currentUserSettings != null)
					_currentUserSettings.Language = languageTag;
				SaveConfig();
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
			// Published only after the server accepted the change and the settings were saved.
			EventService.GetEvent<DealsLanguageChangedEvent>().Publish(languageTag);
		}

		/// <summary>
		/// 关联平台账号
		/// </summary>
		/// <param name="platform">GamePlatforms</param>
		/// <param name="platformUserID">用户在平台上的ID</param>
		public async Task ConnectToPlatformAsync(GamePlatforms platform, string platformUserID)
		{
			var bodyPars = new Dictionary<string, object>();
			// The platform is sent as its lowercased enum name, and the other platform calls in
			// this class use the same form.
			bodyPars.Add("distributor", platform.ToString().ToLowerInvariant());
			bodyPars.Add("userOpenId", platformUserID);
			// Links the platform account for the current user; there is no result body, so success
			// simply means Code 1.
			var request = CreateRequest("importWishlist", HttpMethod.Get, bodyPars, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
		}

		/// <summary>
		/// 解除关联平台账号
		/// </summary>
		/// <param name="platform">GamePlatforms</param>
		public async Task DisconnectFromPlatformAsync(GamePlatforms platform)
		{
			var bodyPars = new Dictionary<string, object>();
			bodyPars.Add("distributor", platform.ToString().ToLowerInvariant());
			// Unlinks the platform by its lowercased name; success again means only that the
			// server replied with Code 1.
			var request = CreateRequest("disableImportWishlist", HttpMethod.Get, bodyPars, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
		}

		/// <summary>
		/// 获取平台同步状态
		/// </summary>
		public async Task<List<PlatformSyncSettings>> GetPlatformSyncSettingsAsync()
		{
			var request = CreateRequest("getImportWishlistConnectStatus", HttpMethod.Get, null, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			// Starts empty, so a reply without an Items array yields an empty list rather than
			// null.
			var settings = new List<PlatformSyncSettings>();
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
					var jItems = jObj["Items"] as JArray;
					if (jItems != null)
					{
						// Each element is cast to JObject, so a non-object item throws
						// InvalidCastException, which is then reported as a JSON format error.
						foreach (JObject jItem in jItems)
						{
							GamePlatforms platform;
							// Distributor is read dynamically and parsed ignoring case; a missing
							// or unknown name fails TryParse and the item is skipped.
							if (Enum.TryParse<GamePlatforms>((string)((dynamic)jItem).Distributor, true, out platform))
							{
								// The server sends one item per platform and import type, so items
								// are merged per platform; for example, steam items (ImportType 1,
								// Status 1) and (ImportType 2, Status 0) give one setting with
								// IsSyncWishlist true and IsSyncGames false.
								var setting = settings.FirstOrDefault(p => p.Platform == platform);
								if (setting == null)
								{
									setting = new PlatformSyncSettings();
									setting.Platform = platform;
									settings.Add(setting);
								}
								int importType = jItem["ImportType"].ToInt();
								// Import type 1 is the wishlist and 2 is the game library,
								// matching the importType sent by the two setter methods below,
								// and Status 1 means enabled; other import types are ignored.
								if (importType == 1) setting.IsSyncWishlist = jItem["Status"].ToInt() == 1;
								else if (importType == 2) setting.IsSyncGames = jItem["Status"].ToInt() == 1;
							}
						}
					}
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
			return settings;
		}

		/// <summary>
		/// 设置平台是否同步游戏
		/// </summary>
		/// <param name="platform">GamePlatforms</param>
		/// <param name="isSyncGames">是否同步游戏</param>
		public async Task SetPlatformIsSyncGamesAsync(GamePlatforms platform, bool isSyncGames)
		{
			var bodyPars = new Dictionary<string, object>();
			bodyPars.Add("distributor", platform.ToString().ToLowerInvariant());
			// Import type 2 selects game-library sync, the same value GetPlatformSyncSettingsAsync
			// reads as IsSyncGames.
			bodyPars.Add("importType", 2);
			bodyPars.Add("importStatus", isSyncGames ? 1 : 0);
			var request = CreateRequest("setImportWishlistStatus", HttpMethod.Get, bodyPars, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
		}

		/// <summary>
		/// 设置平台是否同步愿望单
		/// </summary>
		/// <param name="platform">GamePlatforms</param>
		/// <param name="isSyncWishlist">是否同步愿望单</param>
		public async Task SetPlatformIsSyncWishlistAsync(GamePlatforms platform, bool isSyncWishlist)
		{
			var bodyPars = new Dictionary<string, object>();
			bodyPars.Add("distributor", platform.ToString().ToLowerInvariant());
			// Import type 1 selects wishlist sync, the same value GetPlatformSyncSettingsAsync
			// reads as IsSyncWishlist.
			bodyPars.Add("importType", 1);
			bodyPars.Add("importStatus", isSyncWishlist ? 1 : 0);
			var request = CreateRequest("setImportWishlistStatus", HttpMethod.Get, bodyPars, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
		}

		/// <summary>
		/// 获取平台愿望单同步进度
		/// </summary>
		/// <param name="platform">GamePlatforms</param>
		public async Task<PlatformSyncProgress> GetPlatformSyncWishlistProgressAsync(GamePlatforms platform)
		{
			var bodyPars = new Dictionary<string, object>();
			bodyPars.Add("distributor", platform.ToString().ToLowerInvariant());
			var request = CreateRequest("getImportWishlistStatus", HttpMethod.Get, bodyPars, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			PlatformSyncProgress game = null;
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
					game = new PlatformSyncProgress();
					// The integer is cast straight to the enum, so a server value with no matching
					// member still gets through as an unnamed enum value.
					game.Status = (PlatformSyncStatuses)jObj["Status"].ToInt();
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
			return game;
		}

		/// <summary>
		/// 获取平台愿望单同步结果
		/// </summary>
		public async Task<List<PlatformSyncResult>> GetPlatformSyncWishlistResultsAsync()
		{
			var bodyPars = new Dictionary<string, object>();
			// Only wishlist results (import type 1) are requested.
			bodyPars.Add("importType", 1);
			var request = CreateRequest("getImportWishlistResult", HttpMethod.Get, bodyPars, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			List<PlatformSyncResult> results = null;
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
					var jArray = jObj["Items"] as JArray;
					// Each item must be a JSON object; any other token throws, and the whole call
					// then fails as a JSON format error instead of skipping that item.
					results = jArray.ToList(jToken =>
														{
															if (jToken is JObject)
																return ModelConverter.JsonToPlatformSyncResult(jToken as JObject);
															throw new Exception(string.Format("Json format error: item={0}", jToken));
														});
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
			return results;
		}

		/// <summary>
		/// 通过游戏名字查找游戏
		/// </summary>
		/// <param name="name">游戏名字</param>
		/// <returns>游戏</returns>
		public async Task<Game> GetGameByNameAsync(string name)
		{
			// An empty name is rejected before any request is made, so the null-coalescing below
			// never substitutes anything.
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("name can not be null or empty");
			var pars = new Dictionary<string, object>();
			pars.Add("title", name ?? string.Empty);
			var request = CreateRequest("getGameInfoByTitle", HttpMethod.Get, pars, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			Game game = null;
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
					// The reply may be a list or a single game: with Items present the first entry
					// is used and an empty list is an error; without Items the root object itself
					// is parsed as the game.
					if (jObj["Items"] != null)
					{
						var jItems = jObj["Items"] as JArray;
						if (jItems.Count == 0)
							throw new Exception("Items is empty.");
						game = ModelConverter.JsonToGame(jItems[0] as JObject);
					}
					else
						game = ModelConverter.JsonToGame(jObj);
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
			return game;
		}

		/// <summary>
		/// 获取游戏的DLC列表
		/// </summary>
		/// <param name="gameID">游戏ID</param>
		/// <returns>游戏DLC列表</returns>
		public async Task<List<Game>> GetDLCsAsync(long gameID)
		{
			var bodyPars = new Dictionary<string, object>();
			// The game ID is sent as itemId and the reply's Items array is mapped item by item
			// into Game models.
			bodyPars.Add("itemId", gameID);
			var request = CreateRequest("getGameDlcById", HttpMethod.Get, bodyPars, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			List<Game> dlcs = null;
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
					var jItems = jObj["Items"] as JArray;
					dlcs = jItems.ToList(jToken =>
										{
											if (jToken is JObject)
												return ModelConverter.JsonToGame(jToken as JObject);
											throw new Exception(string.Format("Game json format error: item={0}", jToken));
										});
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
			return dlcs;
		}

		/// <summary>
		/// 获取用户已购游戏列表
		/// </summary>
		/// <param name="offset">偏移量</param>
		/// <param name="count">数量</param>
		/// <returns>游戏列表</returns>
		public async Task<List<Game>> GetOwnedGamesAsync(int offset, int count)
		{
			var bodyPars = new Dictionary<string, object>();
			// The offset is turned into a 1-based page by integer division; for example, offset 40
			// with count 20 gives page 3, and offset 10 with count 20 gives page 1. A count of 0
			// throws DivideByZeroException before any request is made.
			bodyPars.Add("page", (offset / count) + 1);
			bodyPars.Add("pageSize", count);
			var request = CreateRequest("getAllUserOwnedGames", HttpMethod.Get, bodyPars, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			List<Game> games = null;
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
					var jItems = jObj["Items"] as JArray;
					games = jItems.ToList(jToken =>
										{
											if (jToken is JObject)
												return ModelConverter.JsonToOwnedGame(jToken as JObject);
											throw new Exception(string.Format("Game json format error: item={0}", jToken));
										});
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
			return games;
		}

		/// <summary>
		/// 设置某个游戏是否是用户已拥有的
		/// </summary>
		/// <param name="game">Game</param>
		/// <param name="isUserOwned">是否已拥有</param>
		public async Task SetGameIsUserOwnedAsync(Game game, bool isUserOwned)
		{
			var bodyPars = new Dictionary<string, object>();
			// A null game throws NullReferenceException here, before any request is sent.
			bodyPars.Add("item_id", game.ID);
			bodyPars.Add("alreadyOwn", isUserOwned ? 1 : 0);
			// Both ownership and interest marks go to the same recommendMarkItem route, told apart
			// only by the alreadyOwn or interesting key.
			var request = CreateRequest("recommendMarkItem", HttpMethod.Get, bodyPars, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
			// Exactly one of the two ownership events is published, and only after the server
			// confirmed the change.
			if (isUserOwned)
				EventService.GetEvent<DealsGameAddToUserOwnedEvent>().Publish(game);
			else
				EventService.GetEvent<DealsGameRemovedFromUserOwnedEvent>().Publish(game);
		}

		/// <summary>
		/// 设置某个游戏是否是用户感兴趣的
		/// </summary>
		/// <param name="game">Game</param>
		/// <param name="isUserInterested">是否感兴趣</param>
		public async Task SetGameIsUserInterestedAsync(Game game, bool isUserInterested)
		{
			var bodyPars = new Dictionary<string, object>();
			bodyPars.Add("item_id", game.ID);
			// Unlike the ownership call, this one publishes no event after success.
			bodyPars.Add("interesting", isUserInterested ? 1 : 0);
			var request = CreateRequest("recommendMarkItem", HttpMethod.Get, bodyPars, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
		}

		/// <summary>
		/// 通过名字搜索游戏
		/// </summary>
		/// <param name="searchKey">搜索关键字</param>
		/// <param name="offset">偏移量</param>
		/// <param name="count">条数</param>
		/// <returns>游戏列表</returns>
		public async Task<List<Game>> GetGamesAsync(string searchKey, int offset, int count)
		{
			var urlPars = new Dictionary<string, object>();
			// A null search key is sent as an empty string; the page comes from integer division
			// by count, so count must not be 0.
			urlPars.Add("key", (searchKey ?? string.Empty).UrlEncode());
			urlPars.Add("page", (offset / count) + 1);
			// The catalogue list routes use pageNum for the page size, whereas the owned-games
			// route uses pageSize.
			urlPars.Add("pageNum", count);
			var request = CreateRequest("getAllGames", HttpMethod.Get, urlPars, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			List<Game> games = null;
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
					var jItems = jObj["Items"] as JArray;
					games = jItems.ToList(jToken =>
										{
											if (jToken is JObject)
												return ModelConverter.JsonToGame(jToken as JObject);
											throw new Exception(string.Format("Game json format error: item={0}", jToken));
										});
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
			return games;
		}

		/// <summary>
		/// 获取相似游戏列表
		/// </summary>
		/// <param name="gameID">游戏ID</param>
		/// <param name="offset">偏移量</param>
		/// <param name="count">数量</param>
		/// <returns>游戏列表</returns>
		public async Task<List<Game>> GetSimilarGamesAsync(long gameID, int offset, int count)
		{
			var urlPars = new Dictionary<string, object>();
			urlPars.Add("itemId", gameID);
			// Same paging arithmetic as the other list calls: offset 0 with count 10 gives page 1,
			// and offset 25 with count 10 gives page 3.
			urlPars.Add("page", (offset / count) + 1);
			urlPars.Add("pageNum", count);
			var request = CreateRequest("getRecommendList", HttpMethod.Get, urlPars, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			List<Game> games = null;
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
					var jItems = jObj["Items"] as JArray;
					games = jItems.ToList(jToken =>
										{
											if (jToken is JObject)
												return ModelConverter.JsonToGame(jToken as JObject);
											throw new Exception(string.Format("Game json format error: item={0}", jToken));
										});
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
			return games;
		}

		/// <summary>
		/// 获取游戏分类
		/// </summary>
		/// <returns>游戏分类列表</returns>
		public async Task<List<GameCategory>> GetGameCategoriesAsync()
		{
			// Needs no parameters of its own; CreateRequest adds the route, the time zone and the
			// version.
			var request = CreateRequest("getCategory", HttpMethod.Get, null, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			List<GameCategory> categories = null;
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
					var jItems = jObj["Items"] as JArray;
					categories = jItems.ToList(jToken =>
										{
											if (jToken is JObject)
												return ModelConverter.JsonToGameCategory(jToken as JObject);
											throw new Exception(string.Format("Game json format error: item={0}", jToken));
										});
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
			return categories;
		}

		/// <summary>
		/// 获取游戏分类的游戏列表
		/// </summary>
		/// <param name="categoryID">游戏分类ID</param>
		/// <param name="offset">偏移量</param>
		/// <param name="count">数量</param>
		/// <returns>游戏列表</returns>
		public async Task<List<Game>> GetGamesByCategoryAsync(int categoryID, int offset, int count)
		{
			var urlPars = new Dictionary<string, object>();
			urlPars.Add("categoryId", categoryID);
			// Paging works as in the other list calls; count must be non-zero.
			urlPars.Add("page", (offset / count) + 1);
			urlPars.Add("pageNum", count);
			var request = CreateRequest("getGameCategoryList", HttpMethod.Get, urlPars, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			List<Game> games = null;
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
					var jItems = jObj["Items"] as JArray;
					games = jItems.ToList(jToken =>
					{
						if (jToken is JObject)
							return ModelConverter.JsonToGame(jToken as JObject);
						throw new Exception(string.Format("Game json format error: item={0}", jToken));
					});
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
			return games;
		}

		/// <summary>
		/// 设置当前使用的货币，会保存设置
		/// </summary>
		/// <param name="isoCurrencySymbol">ISO货币符号，例如:USD CAD GBP EUR AUD</param>
		public void SetCurrentCurrency(string isoCurrencySymbol)
		{
			if (string.IsNullOrEmpty(isoCurrencySymbol))
				throw new ArgumentException("isoCurrencySymbol can not be null or empty");
			// Creates settings when none exist so a currency can be chosen before Login has run.
			if (_currentUserSettings == null)
				_currentUserSettings = new UserSettings();
			// Stored uppercase to match the keys of the symbol table; SaveConfig then persists
			// only the region, not the currency.
			_currentUserSettings.ISOCurrencySymbol = isoCurrencySymbol.ToUpperInvariant();
			SaveConfig();
		}

		/// <summary>
		/// 设置当前使用的地区，会保存设置
		/// </summary>
		/// <param name="region">地区简称: us gb</param>
		public void SetCurrentRegion(string region)
		{
			if (string.IsNullOrEmpty(region))
				throw new ArgumentException("region can not be null or empty");
			if (_currentUserSettings == null)
				_currentUserSettings = new UserSettings();
			// Stored lowercase, the same form SaveConfig writes; saving raises the region-changed
			// event when the region differs, ignoring case, from the saved one.
			_currentUserSettings.Region = region.ToLowerInvariant();
			SaveConfig();
		}

		/// <summary>
		/// 获取当前货币符号
		/// </summary>
		/// <returns>当前货币符号</returns>
		public string GetCurrencySymbol(string iosCurrencySymbol)
		{
			// Null becomes empty and the code is uppercased; for example, "eur" gives "€", while
			// an unknown code such as "XYZ" or an empty one falls back to the USD "$".
			iosCurrencySymbol = (iosCurrencySymbol ?? string.Empty).ToUpperInvariant();
			if (_isoCurrencySymbolToCurrencySymbol.ContainsKey(iosCurrencySymbol))
			{
				return _isoCurrencySymbolToCurrencySymbol[iosCurrencySymbol];
			}
			else
				return _isoCurrencySymbolToCurrencySymbol["USD"];
		}

		/// <summary>
		/// 根据地区获取ISO货币符号
		/// </summary>
		/// <param name="region">地区简写</param>
		/// <returns>ISO货币符号</returns>
		public string GetISOCurrencySymbolFromRegion(string region)
		{
			// A null, empty or unmapped region yields "USD"; for example, "fr" gives "EUR" and
			// "mx" gives "USD".
			if (string.IsNullOrEmpty(region))
				return "USD";
			region = region.ToUpperInvariant();
			if (!_regionToISOCurrencySymbol.ContainsKey(region))
			{
				return "USD";
			}
			return _regionToISOCurrencySymbol[region];
		}

		/// <summary>
		/// 获取货币汇率
		/// </summary>
		/// <param name="fromISOCurrencySymbol">ISO货币符号，原货币，用于计算汇率</param>
		/// <param name="toISOCurrencySymbol">ISO货币符号，目标货币，用于计算汇率</param>
		/// <returns>汇率</returns>
		public double GetExchangeRate(string fromISOCurrencySymbol, string toISOCurrencySymbol)
		{
			if (string.IsNullOrEmpty(fromISOCurrencySymbol))
				throw new ArgumentException("fromISOCurrencySymbol can not be null or empty");
			if (string.IsNullOrEmpty(toISOCurrencySymbol))
				throw new ArgumentException("toISOCurrencySymbol can not be null or empty");
			fromISOCurrencySymbol = fromISOCurrencySymbol.ToUpperInvariant();
			toISOCurrencySymbol = toISOCurrencySymbol.ToUpperInvariant();
			// Defaults to 1, so an unknown source or target currency leaves amounts unconverted;
			// for example, USD to EUR with a stored rate of 0.9 returns 0.9, and USD to XYZ
			// returns 1.
			var exchangeRate = 1D;
			foreach (var item in _exchangeRates)
			{
				// The comparison ignores case, although both inputs were already uppercased above.
				if (string.Equals(item.ISOCurrencySymbol, fromISOCurrencySymbol, StringComparison.InvariantCultureIgnoreCase))
				{
					foreach (var pair in item.Rates)
					{
						if (string.Equals(pair.Key, toISOCurrencySymbol, StringComparison.InvariantCultureIgnoreCase))
						{
							exchangeRate = pair.Value;
							break;
						}
					}
					// Only the first entry matching the source currency is checked.
					break;
				}
			}
			return exchangeRate;
		}

		/// <summary>
		/// 获取PtP信息无延迟
		/// </summary>
		/// <returns>PtPInfo</returns>
		public PaidToPlayInfo GetPtPInfoLocalCache()
		{
			// Only a non-null value counts as cached; if the file held no usable entry, null is
			// stored and the file is read again on the next call.
			if (_ptpInfoLocalCache != null)
				return _ptpInfoLocalCache;
			string content = null;
			try
			{
				// A read failure is only logged; content then stays null and the method returns
				// null.
				content = StorageService.GetFile(StorageFolders.Cache, "PtPInfoCache.json");
			}
			catch (Exception e)
			{
				LogService.Warn(string.Format("Get PtPInfoCache failed:{0}", e));
			}
			if (string.IsNullOrEmpty(content))
				return null;
			var ptpInfo = (PaidToPlayInfo)null;
			try
			{
				var jObj = JObject.Parse(content);
				var jItems = jObj["ZsilverList"] as JArray;
				// Only the first object of ZsilverList is used; a missing or empty list yields
				// null without an error.
				if (jItems != null && jItems.Count > 0 && jItems[0] is JObject)
				{
					var json = jItems[0] as JObject;
					ptpInfo = ModelConverter.JsonToGameLaunchReward(json);
				}
			}
			catch (Exception ex)
			{
				// A corrupt cache file is logged and treated as having no cache, so the caller
				// gets null rather than an exception.
				LogService.Warn(string.Format("Parse ptpInfo cache failed:{0}", ex));
				return null;
			}
			_ptpInfoLocalCache = ptpInfo;
			return ptpInfo;
		}

		/// <summary>
		/// 获取PtP信息，游戏开启后的时候
		/// </summary>
		/// <returns>PtPInfo</returns>
		public PaidToPlayInfo GetPtPInfoMemoryCache()
		{
			return _ptpInfoMemoryCache;
		}

		/// <summary>
		/// 游戏开启后定时发送心跳，上报游戏信息，获取可用挂机奖励
		/// </summary>
		public async Task<PaidToPlayInfo> SendHeartbeatAsync()
		{
			// The sign time is whole seconds between the local wall clock and 1970-01-01, with no
			// time-zone adjustment.
			var ts = DateTime.Now - new DateTime(1970, 1, 1);
			long timeStampSeconds = (long)ts.TotalSeconds;
			var bodyPars = new Dictionary<string, object>();
			bodyPars.Add("signTime", timeStampSeconds);
			var request = CreateRequest("setNewUserCortexSign", HttpMethod.Get, bodyPars, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			PaidToPlayInfo ptpInfo = null;
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
					var jItems = jObj["ZsilverList"] as JArray;
					// The first entry of ZsilverList becomes the reward info; if there is none,
					// both caches below are set to null.
					if (jItems != null && jItems.Count > 0 && jItems[0] is JObject)
					{
						var json = jItems[0] as JObject;
						ptpInfo = ModelConverter.JsonToGameLaunchReward(json);
					}
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
			_ptpInfoMemoryCache = ptpInfo;
			_ptpInfoLocalCache = ptpInfo;
			// The raw reply body, not the parsed model, is written to disk, and
			// GetPtPInfoLocalCache parses it the same way after a restart.
			CachePtPInfoToLocal(content);
			return ptpInfo;
		}

		/// <summary>
		/// 通知服务端游戏开始或结束串流
		/// </summary>
		/// <param name="isStart"></param>
		/// <param name="serviceType"></param>
		/// <param name="sessionID"></param>
		/// <param name="gameName"></param>
		/// <param name="externalDevice"></param>
		public async Task SendStreamingDataAsync(bool isStart, string serviceType, string sessionID, string gameName, string externalDevice)
		{
			var ts = DateTime.Now - new DateTime(1970, 1, 1);
			long timeStampSeconds = (long)ts.TotalSeconds;
			var bodyPars = new Dictionary<string, object>();
			bodyPars.Add("signTime", timeStampSeconds);
			// Optional values are left out entirely when null or empty instead of being sent
			// blank.
			if (!string.IsNullOrEmpty(serviceType)) { bodyPars.Add("serviceType", serviceType); }
			if (!string.IsNullOrEmpty(sessionID)) { bodyPars.Add("sessionId", sessionID); }
			if (!string.IsNullOrEmpty(gameName)) { bodyPars.Add("gameName", gameName); }
			if (!string.IsNullOrEmpty(externalDevice)) { bodyPars.Add("externalDevice", externalDevice); }
			// The key tells the server whether this call marks the start or the end of streaming.
			bodyPars.Add("key", isStart ? "streaming_start" : "streaming_end");
			var request = CreateRequest("setCortexStreamingSign", HttpMethod.Get, bodyPars, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
		}

		/// <summary>
		/// 游戏挂机开始或结束时调用，用于同步游戏信息，获得挂机奖励
		/// </summary>
		/// <param name="gameName">游戏名字</param>
		/// <param name="gameEntryID">游戏启动器ID</param>
		/// <param name="platform">只有移动平台时传，其他平台不传</param>
		/// <param name="sessionID">当前游戏挂机ID，每次游戏启动时生成唯一标识，用于区分多次游戏</param>
		/// <param name="isStart"></param>
		/// <param name="isIdle"></param>
		public async Task SendGameLaunchDataAsync(string gameName, Guid gameEntryID, string platform, Guid sessionID, bool isStart, bool isIdle)
		{
			var ts = DateTime.Now - new DateTime(1970, 1, 1);
			long timeStampSeconds = (long)ts.TotalSeconds;
			var bodyPars = new Dictionary<string, object>();
			bodyPars.Add("signTime", timeStampSeconds);
			// serviceType 1 marks a start and 2 marks an end; the GUIDs use the "D" format, 32 hex
			// digits with hyphens.
			bodyPars.Add("serviceType", isStart ? 1 : 2);
			bodyPars.Add("guid", sessionID.ToString("D"));
			if (!string.IsNullOrEmpty(gameName))
			{
				bodyPars.Add("gameName", gameName);
			}
			bodyPars.Add("gmsGuid", gameEntryID.ToString("D"));
			if (!string.IsNullOrEmpty(platform))
			{
				// The platform is sent only when given and always in lowercase.
				bodyPars.Add("platform", platform.ToLowerInvariant());
			}
			bodyPars.Add("isIdle", isIdle ? 1 : 0);
			var request = CreateRequest("setCortexPlayGameTime", HttpMethod.Get, bodyPars, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
		}

		/// <summary>
		/// 游戏结束时仍在挂机，调用该接口进行结算
		/// </summary>
		/// <param name="rewardID">对应PaidToPlay.ID，见getPaidToPlay返回值PaidToPlay[0].ID</param>
		/// <param name="currentSessionID">关闭游戏时正在当先游戏会话ID，有则传，没有传null</param>
		/// <param name="newSessionID">关闭游戏时未在挂机，则新生成一个游戏会话ID传过去，没有传null</param>
		/// <param name="isAsGameEnd"></param>
		public async Task<PaidZSilver> ClaimGameLaunchRewardAsync(int rewardID, Guid? currentSessionID, Guid? newSessionID, bool isAsGameEnd)
		{
			var ts = DateTime.Now - new DateTime(1970, 1, 1);
			long timeStampSeconds = (long)ts.TotalSeconds;
			var bodyPars = new Dictionary<string, object>();
			bodyPars.Add("zsilverId", rewardID);
			bodyPars.Add("signTime", timeStampSeconds);
			// A missing session ID is sent as an empty string rather than left out, so both guid
			// and newGuid keys are always present.
			bodyPars.Add("guid", currentSessionID.HasValue ? currentSessionID.Value.ToString("D") : string.Empty);
			bodyPars.Add("newGuid", newSessionID.HasValue ? newSessionID.Value.ToString("D") : string.Empty);
			bodyPars.Add("isGameEnd", isAsGameEnd ? 1 : 0);
			var request = CreateRequest("claimNewPlayGameTime", HttpMethod.Get, bodyPars, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			var zSilverCount = new PaidZSilver();
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					// Checks the code itself instead of calling CheckServerCode, because -7 must
					// also count as success here; a missing Code is reported as server error 0.
					var jToken_code = jObj["Code"];
					if (jToken_code == null)
						throw ExceptionFactory.CreateServerError(0, "Code not found.", request);
					var code = jToken_code.ToInt();
					if (code != 1 && code != -7)//两个code都代表结算成功
						throw ExceptionFactory.CreateServerError(code, string.Empty, request);
					zSilverCount.Total = jObj["ZSilverNumber"].ToInt();
					zSilverCount.Double = jObj["ZSilverNumberDouble"].ToInt();
					// Normal is derived rather than read; for example, ZSilverNumber 30 with
					// ZSilverNumberDouble 10 gives Normal 20.
					zSilverCount.Normal = zSilverCount.Total - zSilverCount.Double;
					zSilverCount.HasTrimIdle = jObj["ZsilverIdled"].ToInt() == 1;
					zSilverCount.TodayZSilverDepleted = jObj["ZsilverFulled"].ToInt() == 1;
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
			return zSilverCount;
		}

		/// <summary>
		/// 获取在内存中统计的当天已经结算的Z银河币
		/// </summary>
		public int TotalClaimedZSilverCountOnToday()
		{
			// The total comes from the in-memory recorder only, with no server request.
			return _gameLaunchRecorder.TotalClaimedZSilverCountOnToday();
		}

		/// <summary>
		/// 获取在内存中统计的当前游戏已经结算的Z银河币
		/// </summary>
		/// <param name="entryID"></param>
		public PaidZSilver CurrentClaimedZSilver(Guid entryID)
		{
			// Reads the per-game tally kept by the recorder for this entry ID.
			return _gameLaunchRecorder.CurrentClaimedZSilver(entryID);
		}

		/// <summary>
		/// 清除在内存中统计的当前游戏已经结算的Z银河币
		/// </summary>
		/// <param name="entryID"></param>
		public void ClearCurrentClaimedZSilver(Guid entryID)
		{
			// Clears only the recorder's tally for this entry ID; no request is sent to the
			// server.
			_gameLaunchRecorder.ClearCurrentClaimedZSilver(entryID);
		}

		/// <summary>
		/// 获取可领取奖励列表
		/// </summary>
		/// <returns>奖励列表</returns>
		public async Task<List<ZSilverReward>> GetUserZSilverReward()
		{
			var request = CreateRequest("getNewUserZsilver", HttpMethod.Get, null, null);

			HttpResponseMessage response;
			string content;
			try
			{
				response = await _httpClient.SendAsync(request);
				content = await response.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateRequestError(ex, request);
			}
			if (response.StatusCode != HttpStatusCode.OK)
				throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
			List<ZSilverReward> rewards = null;
			int rewardNotificationCount = 0;
			try
			{
				await Task.Run(() =>
				{
					var jObj = JObject.Parse(content);
					CheckServerCode(jObj, request);
					// The notification count is read before the items, and its event is published
					// only after the whole reply was parsed without error.
					rewardNotificationCount = jObj["NotificationNumber"].ToInt();
					var jItems = jObj["Items"] as JArray;
					rewards = jItems.ToList(jToken =>
					{
						if (jToken is JObject)
							return ModelConverter.JsonToZSilverReward(jToken as JObject);
						throw new Exception(string.Format("ZSilverReward json format error: item={0}", jToken));
					});
				});
			}
			catch (DealsServerException serverEx)
			{
				TryFixServerError(serverEx);
				throw serverEx;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
			}
			EventService.GetEvent<DealsRewardsNotificationCountChangedEvent>().Publish(rewardNotificationCount);
			return rewards;
		}

		/// <summary>
		/// 获取可领取PtP信息
		/// </summary>
		/// <returns>可领取PtP信息</returns>
		public PaidToPlayInfo GetGameLaunchReward()
		{
			// Returns the same heartbeat-filled value as GetPtPInfoMemoryCache, so it is null
			// until a heartbeat has succeeded.
			return _ptpInfoMemoryCache;
		}

		/// <summary>
		/// 查询ID对应的游戏启动器是否处于预领取阶段，或挂机中，或已结算
		/// </summary>
		/// <param name="entryID">游戏启动器ID</param>
		/// <returns>是否处于预领取阶段，或挂机中，或已结算</returns>
		public bool IsGamePreClaimOrDuringClaimOrCliamed(Guid entryID)
		{
			// Delegates to the recorder, which holds the claim state for each entry ID.
			return _gameLaunchRecorder.IsPreClaimOrDuringClaimOrClaimed(entryID);
		}

		/// <summary>
		/// 获取游戏启动器结算状态
		/// </summary>
		/// <param name="entryID">游戏启动器ID</param>
		public GameClaimStates GetGameClaimState(Guid entryID)
		{
			// The claim state comes from the recorder; nothing is requested from the server.
			return _gameLaunchRecorder.GetGameClaimState(entryID);
		}

		/// <summary>
		/// 通知游戏结束了
		/// </summary>
		/// <param name="entryID">游戏启动器ID</param>
		public void SendGameEnd(Guid entryID)
		{
			// The end-of-game notice goes to the recorder, not straight to the server.
			_gameLaunchRecorder.SendGameEnd(entryID);
		}

		/// <summary>
		/// 判断游戏启动器是否支持挂机奖励
		/// </summary>
		/// <param name="entryID">游戏启动器ID</param>
		/// <returns>是否支持挂机奖励</returns>
		public bool IsGameSupportRewardZSilver(Guid entryID)
		{
			// Whether an entry supports rewards is answered by the recorder.
			return _gameLaunchRecorder.IsSupportedReward(entryID);
		}

		/// <summary>
		/// 获取当前可领取的双倍奖励游戏
		/// </summary>
		/// <returns>游戏启动器列表</returns>
		public List<PtPGameInfo> GetDoubleLabelGames()
		{
			// The list of double-reward games is built by the recorder.
			return _gameLaunchRecorder.GetDoubleLabelGames();
		}

		#endregion

		#region IDisposable Member

		/// <summary>
		/// 资源回收函数
		/// </summary>
		public void Dispose()
		{
			// Zeroing the token stops an InitializeAsync still in flight from setting any status
			// afterwards.
			_initCode = 0;
			_gameLaunchRecorder.Dispose();
			if (_httpClient != null)
				_httpClient.Dispose();
		}

		#endregion

		#region Private Method

		/// <summary>
		/// Empty or null content deletes the cache file, otherwise the file is overwritten; any
		/// storage failure is only logged.
		/// </summary>
		public void CachePtPInfoToLocal(string content)
		{
			try
			{
				var folder = StorageFolders.Cache;
				var path = "PtPInfoCache.json";
				if (string.IsNullOrEmpty(content))
					StorageService.DeleteFile(folder, path);
				else
					StorageService.SaveFile(folder, path, content);
			}
			catch (Exception ex)
			{
				LogService.Warn(string.Format("Cache PtPInfo failed:{0}", ex));
			}
		}

		private void TryFixServerError(DealsServerException serverEx)
		{
			// Only code 10005 is handled, by refreshing the time anchor; every other server code
			// passes through untouched.
			if (serverEx.Code == 10005)
			{
				LogService.Info("Try to fix server authentication invalid, invalid server time.");
				InvalidServerTime();
			}
		}

		/// <summary>
		/// Runs fire-and-forget, so callers never wait for it and any failure is only logged; the
		/// flag check skips it while a time fetch is already running.
		/// </summary>
		private async void InvalidServerTime()
		{
			if (_isDuringGetServerTime) return;
			try
			{
				var serverTime = await GetServerTimeAsync();
				LogService.Info(string.Format("Get server time success:{0}", serverTime));
			}
			catch (Exception ex)
			{
				LogService.Error(ex.ToString());
			}
		}

		/// <summary>
		/// 登录Deals
		/// </summary>
		private async Task Login()
		{
			// Login needs a signed-in account; without one it throws before any request, and
			// InitializeAsync then resets the status.
			var currentUser = _accountService.GetCurrentUser();
			if (currentUser == null)
				throw new Exception("_accountService.GetCurrentUser() return null.");
			// The profile nickname is preferred and the account name is the fallback.
			var nickName = currentUser.Account;
			if (currentUser.Profile != null && !string.IsNullOrEmpty(currentUser.Profile.NickName))
				nickName = currentUser.Profile.NickName;
			try
			{
				// Set before CreateRequest so its missing-anchor branch does not start
				// GetServerTimeAsync at the same time; the login reply supplies the server time
				// instead.
				_isDuringGetServerTime = true;

				var urlPars = new Dictionary<string, object>();
				urlPars.Add("nickName", nickName ?? string.Empty);
				var request = CreateRequest("ixtelinAccount", HttpMethod.Get, urlPars, null);

				HttpResponseMessage response;
				string content;
				try
				{
					response = await _httpClient.SendAsync(request);
					content = await response.Content.ReadAsStringAsync();
				}
				catch (Exception ex)
				{
					throw ExceptionFactory.CreateRequestError(ex, request);
				}
				if (response.StatusCode != HttpStatusCode.OK)
					throw ExceptionFactory.CreateHttpStatusError(response.StatusCode, content, request);
				DateTime serverTime = DateTime.MinValue;
				try
				{
					await Task.Run(() =>
					{
						var jObj = JObject.Parse(content);
						CheckServerCode(jObj, request);
						serverTime = jObj["ServerTime"].ToDateTime();
						// Replaces the whole settings object from the login reply, unlike
						// SetUserSettingsAsync, which copies selected fields into the existing
						// one.
						_currentUserSettings = ModelConverter.JsonToUserSettings(jObj);
						var exchangeRatesJson = jObj["ExchangeRateList"] as JArray;
						if (exchangeRatesJson != null)
						{
							var exchangeRates = ModelConverter.JsonToExchangeRates(exchangeRatesJson);
							// Each login replaces the rates, so GetExchangeRate never reads a stale entry.
							_exchangeRates.Clear();
							_exchangeRates.AddRange(exchangeRates);
						}
					});
					// Runs after parsing, so a region taken from the login reply is persisted and
					// may raise the region-changed event.
					SaveConfig();
				}
				catch (DealsServerException serverEx)
				{
					TryFixServerError(serverEx);
					throw serverEx;
				}
				catch (Exception ex)
				{
					throw ExceptionFactory.CreateJsonFormatError(ex, content, request);
				}
				//更新服务器时间的备份
				_serverTimeBase = serverTime;
				// The anchor is set only after a fully successful login, so CreateRequest can add
				// the "time" parameter from then on.
				_localTimeBase = DateTime.Now;
			}
			finally
			{
				_isDuringGetServerTime = false;
			}
		}

		/// <summary>
		/// 检查返回结果的状态码
		/// </summary>
		/// <param name="jObj">JObject，服务器的返回值</param>
		/// <param name="request">请求的request</param>
		private void CheckServerCode(JObject jObj, HttpRequestMessage request)
		{
			var jToken_code = jObj["Code"];
			// A reply without a Code is reported as server error 0; any code other than 1, such as
			// 10005, becomes a DealsServerException carrying that code.
			if (jToken_code == null) throw ExceptionFactory.CreateServerError(0, "Code not found.", request);
			var code = jToken_code.ToInt();
			if (code != 1) throw ExceptionFactory.CreateServerError(code, string.Empty, request);
		}

		/// <summary>
		/// 保存用户配置
		/// </summary>
		private void SaveConfig()
		{
			var us = _currentUserSettings;
			if (us == null)
			{
				LogService.Warn("Current user setting is null, will not save config.");
				return;
			}
			var oldRegion = _config.Region;
			// A missing region defaults to "US", stored as "us"; for example, an old region "us"
			// and a new "GB" store "gb" and publish "gb".
			var region = (us.Region ?? "US").ToLowerInvariant();
			_config.Region = region;
			LogService.Info("Save config.");
			_config.Save();
			// The comparison ignores case, so changing only the letter case saves the config but
			// raises no event.
			if (!string.Equals(oldRegion, region, StringComparison.InvariantCultureIgnoreCase))
				EventService.GetEvent<DealsRegionChangedEvent>().Publish(region);
		}

		/// <summary>
		/// 检查是否初始化成功。
		/// </summary>
		private void CheckIsInitialized()
		{
			// Throws unless Status is Initialized.
			if (Status != DealsServiceStatuses.Initialized)
				throw new Exception("Not initialized.");
		}

		/// <summary>
		/// 创建请求
		/// </summary>
		/// <param name="path">method对应path</param>
		/// <param name="method">请求类型</param>
		/// <param name="urlParams">url上带着的请求参数</param>
		/// <param name="bodyParams">body上带着的请求参数</param>
		/// <returns>HttpRequestMessage</returns>
		private HttpRequestMessage CreateRequest(string path, HttpMethod method, Dictionary<string, object> urlParams, Dictionary<string, object> bodyParams)
		{
			// The route parameter joins the API version and the path, so "getCategory" becomes
			// "api_<version>/getCategory".
			var rPair = new KeyValuePair<string, object>("r", string.Format("api_{0}/{1}", _apiVersion, path));
			var offset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
			// Only the whole-hour part of the UTC offset is sent; for example, +05:30 gives 5.
			var tzPair = new KeyValuePair<string, object>("timezoneOffset", offset.Hours);
			var versionPair = new KeyValuePair<string, object>("version", System.Reflection.Assembly.GetEntryAssembly().GetName().Version);
			//强制要求GET方式的必须url包含这些参数
			if (urlParams != null)
			{
				// These keys are added to the caller's own dictionary, so each call must pass a
				// fresh one that does not already hold r, timezoneOffset, version or time, or
				// Dictionary.Add throws.
				urlParams.Add(rPair.Key, rPair.Value);
				urlParams.Add(tzPair.Key, tzPair.Value);
				urlParams.Add(versionPair.Key, versionPair.Value);
			}
			//强制要求POST方式的必须body包含这些参数
			else if (bodyParams != null)
			{
				bodyParams.Add(rPair.Key, rPair.Value);
				bodyParams.Add(tzPair.Key, tzPair.Value);
				bodyParams.Add(versionPair.Key, versionPair.Value);
			}
			else
			{
				// With neither dictionary supplied, a URL dictionary is created so the required
				// parameters still travel in the query string.
				urlParams = new Dictionary<string, object>();
				urlParams.Add(rPair.Key, rPair.Value);
				urlParams.Add(tzPair.Key, tzPair.Value);
				urlParams.Add(versionPair.Key, versionPair.Value);
			}
			//以本地时间为准，计算与服务端时间的偏差
			if (_serverTimeBase != DateTime.MinValue)
			{
				// "time" is the estimated current server time in Unix seconds; for example, an
				// anchor 600 seconds after the epoch plus 30 seconds elapsed locally gives 630.
				var secondsBetweenServerTimeBaseAndUtcTimeBase = (long)(_serverTimeBase - _utcTimeBase).TotalSeconds;
				var secondsBetweenNowAndlocalTimeBase = (long)(DateTime.Now - _localTimeBase).TotalSeconds;
				var timePair = new KeyValuePair<string, object>("time", secondsBetweenServerTimeBaseAndUtcTimeBase + secondsBetweenNowAndlocalTimeBase);
				// The same conditions as above ensure that at least one dictionary exists by this
				// point.
				if (urlParams != null)
					urlParams.Add(timePair.Key, timePair.Value);
				else if (bodyParams != null)
					bodyParams.Add(timePair.Key, timePair.Value);
			}
			else
			{
				// Without an anchor the request goes out without "time", and a background fetch of
				// the anchor is started unless one is already running.
				InvalidServerTime();
			}
			var urlParamsForAuth = new List<KeyValuePair<string, object>>();
			var url = new StringBuilder();
			url.Append(_server);
			if (urlParams != null)
			{
				url.Append('?');
				// Values are URL-encoded for the actual query string.
				url.Append(CreateHttpParameters(urlParams, true));
				foreach (var par in urlParams)
				{
					urlParamsForAuth.Add(par);
				}
			}
			HttpContent content = null;
			if (bodyParams != null)
			{
				content = new StringContent(CreateHttpParameters(bodyParams, true), Encoding.UTF8, "application/x-www-form-urlencoded");
				foreach (var par in bodyParams)
				{
					urlParamsForAuth.Add(par);
				}
			}
			// The signature input is every URL and body parameter, sorted by key and joined
			// without URL encoding; for example, page, r, timezoneOffset and version appear in
			// that order as "page=3&r=...&timezoneOffset=8&version=...".
			var orderedUrlParams = urlParamsForAuth.OrderBy(p => p.Key);
			var urlParamStr = CreateHttpParameters(orderedUrlParams, false);
			LogService.Info(urlParamStr);//方便查看生成效果，若偶现加密返回10001，则重点查看这里生成是否有问题
			var sb = new StringBuilder();
			// HMAC-SHA256 of that string under a fixed key, written as lowercase hex: 32 bytes
			// become 64 characters in the Authorization header.
			using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes("<HMAC_KEY>")))
			{
				var bytes = hmac.ComputeHash(Encoding.UTF8.GetBytes(urlParamStr));
				foreach (var b in bytes)
				{
					sb.Append(b.ToString("x2"));
				}
			}
			var request = new HttpRequestMessage(method, url.ToString());
			var userID = string.Empty;
			var account = string.Empty;
			var token = string.Empty;
			var accessToken = string.Empty;
			// The user is read again for each request, and absent values are sent as empty
			// headers, so every request always carries all four identity headers.
			var user = _accountService.GetCurrentUser();
			if (user != null)
			{
				userID = user.ID ?? string.Empty;
				account = user.Account ?? string.Empty;
				token = user.Token ?? string.Empty;
				accessToken = user.AccessToken ?? string.Empty;
			}
			request.Headers.Add("UserID", userID);
			request.Headers.Add("Account", account);
			request.Headers.Add("Token", token);
			request.Headers.Add("AccessToken", accessToken);
			request.Headers.Add("Authorization", sb.ToString());
			request.Headers.Accept.ParseAdd("text/json, application/json");
			request.Headers.UserAgent.ParseAdd("MelraZo");
			// Body content exists only when body parameters were given; none of the calls in this
			// class pass any.
			if (content != null) request.Content = content;
			return request;
		}

		/// <summary>
		/// 创建Http请求参数
		/// </summary>
		/// <param name="parameters">请求参数</param>
		/// <param name="isEnableUrlEncode">是否对参数值进行Url编码</param>
		/// <returns>请求参数字符串</returns>
		private string CreateHttpParameters(IEnumerable<KeyValuePair<string, object>> parameters, bool isEnableUrlEncode)
		{
			var sb = new StringBuilder();
			string strValue;
			foreach (var par in parameters)
			{
				sb.Append(par.Key);
				sb.Append('=');
				if (par.Value != null)
					strValue = (par.Value is string) ? par.Value as string : par.Value.ToString();
				else
					strValue = string.Empty;
				if (isEnableUrlEncode)
					strValue = strValue.UrlEncode();
				sb.Append(strValue);
				sb.Append('&');
			}
			// Removes the trailing "&"; with no parameters the builder is empty and Remove would
			// throw, but CreateRequest always supplies at least r, timezoneOffset and version.
			sb.Remove(sb.Length - 1, 1);//去掉最后多余的&
			return sb.ToString();
		}

		#endregion
	}
}
