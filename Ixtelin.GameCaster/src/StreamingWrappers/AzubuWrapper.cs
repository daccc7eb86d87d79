/*
 * Streams to Azubu through the XSplit game-caster engine's custom RTMP mode. StartStreamingAsync
 * takes the key from an AzubuAuthorizationInfo and has GetAccountInfoAsync ask the XSplit services
 * "azubu" GetStreamInfo query for the RTMP URL, stream name and channel name. SetStreamingInfo
 * then writes those values into the engine's custom streaming properties before streaming starts
 * with the configured video save directory. The title, chat and login members are stubs that
 * report false or null, and Deauthorize does nothing.
 */
using Ixtelin.GameCaster.Common;
using Newtonsoft.Json;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Models.InGame;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using XSplitServicesFrameworkLib;

namespace Ixtelin.GameCaster.StreamingWrappers
{
	[Export(typeof(IStreamingWrapper))]
	public class AzubuWrapper : IStreamingWrapper
	{
		public string ShareLink { get; private set; }

		public string Title { get; private set; }

		public int Delay { get; private set; }

		public StreamingPlatform Plaform { get { return StreamingPlatform.Azubu; } }

		/// <summary>
		/// Always completes with a false result, so title updates are never applied for Azubu.
		/// </summary>
		public Task<NetworkResult<bool>> SetTitleAsync(GameTitleInfo info,StreamAuthorizationInfo para)
		{
			return Task.Run(() =>
			{
				return new NetworkResult<bool>(false, false);
			});
		}

		public async Task<StartStreamingResult> StartStreamingAsync(XsplitGame handle, StreamAuthorizationInfo para, object customParameter = null)
		{
			var param = para as AzubuAuthorizationInfo;
			// A missing or wrongly typed authorization is reported as an expired token rather than
			// a failure.
			if (param == null)
			{
				return StartStreamingResult.TokenExpired;
			}
			var result = await GetAccountInfoAsync(param.Key);
			// No account info means one of two things: a network error, reported as Failure, or a
			// rejected or empty key, reported as TokenExpired.
			if (result.Result == null)
			{
				if (result.IsNetworkErr)
				{
					return StartStreamingResult.Failure;
				}
				return StartStreamingResult.TokenExpired;
			}
			// The engine properties are written before streaming starts. If any required field is
			// empty, nothing is written and the engine keeps its earlier settings.
			await SetStreamingInfo(result.Result);
			this.ShareLink = string.Format("http://www.azubu.tv/{0}", result.Result?.AccoutName);
			
			var fpsConfigInstance = FPSConfigManager.AllConfig;
			var CommonConfigs = fpsConfigInstance.CommonConfig;
			if (await XSplitGameCasterEx.Instance.StartStreaming(handle, CommonConfigs.VideoSaveDir))
			{
				return StartStreamingResult.Success;
			}
			return StartStreamingResult.Failure;
		}

		public async Task<bool> StopStreamingAsync()
		{
			return await XSplitGameCasterEx.Instance.StopStreamingAsync();
		}

		public Task<NetworkResult<AzubuAuthorizationInfo>> GetAccountInfoAsync(string parameter)
		{
			// QuerySync returns its result directly, so the whole lookup is wrapped in Task.Run to
			// keep the caller asynchronous.
			return Task.Run(() => 
			{
				if (parameter == null)
				{
					return new NetworkResult<AzubuAuthorizationInfo>(null, false);
				}
				try
				{
					string param = parameter.ToString();
					if (string.IsNullOrEmpty(param))
					{
						return new NetworkResult<AzubuAuthorizationInfo>(null, false);
					}
					AzubuAuthorizationInfo info = new AzubuAuthorizationInfo();

					XSplitServicesQuery gcQuery = new XSplitServicesQuery();
					gcQuery["key"] = param;
					var query = gcQuery.QuerySync("azubu", "GetStreamInfo");
					string responseConent = query.TryGetProperty("responseContent");
					string stream_url = query.TryGetProperty("stream_url");
					string stream_name = query.TryGetProperty("stream_name");
					string channelName = query.TryGetProperty("channel_name");

					info.Key = param;
					info.RtmpUrl = stream_url;
					info.StreamName = stream_name;
					info.AccoutName = channelName;
					// The key counts as rejected only when all three fields are empty and the raw
					// response contains "access denied" in any letter case. Empty fields with any
					// other response still return an info object.
					if (string.IsNullOrEmpty(stream_url)&&
						string.IsNullOrEmpty(stream_name)&&
						string.IsNullOrEmpty(channelName)&&
						responseConent!=null&&
						responseConent.ToLower().Contains("access denied"))
					{
						return new NetworkResult<AzubuAuthorizationInfo>(null, false);
					}

					return new NetworkResult<AzubuAuthorizationInfo>(info, false);
				}
				catch (Exception ex)
				{
					FPSService.Instance.PrintLog("Azubu GetAccountInfo Ex:" + ex,true);
					// Only exceptions that StaticExtend.IsNetWorkError classifies as network
					// errors pass true, which StartStreamingAsync turns into Failure. Every other
					// exception ends up as TokenExpired there.
					if (StaticExtend.IsNetWorkError(ex))
					{
						return new NetworkResult<AzubuAuthorizationInfo>(null, true);
					}
					return new NetworkResult<AzubuAuthorizationInfo>(null, false);
				}
			});
		}

		internal async Task SetStreamingInfo(AzubuAuthorizationInfo info)
		{
			if (info == null)
			{
				return;
			}
			// RtmpUrl, Key and AccoutName must all be non-empty. StreamName is written as it is,
			// even when empty.
			if (!string.IsNullOrEmpty(info.RtmpUrl) && !string.IsNullOrEmpty(info.Key) && !string.IsNullOrEmpty(info.AccoutName))
			{
				await XSplitGameCasterEx.Instance.
					SetGamecasterProperty("streaming\\service-name", "custom");
				await XSplitGameCasterEx.Instance.
					SetGamecasterProperty("streaming\\custom\\streamname", info.StreamName);
				await XSplitGameCasterEx.Instance.
					SetGamecasterProperty("streaming\\custom\\rtmpurl", info.RtmpUrl);
				await XSplitGameCasterEx.Instance.
					SetGamecasterProperty("streaming\\custom\\sharelink", "http://www.azubu.tv/" + info.AccoutName);
			}
		}

		public string GetLoginUrl(StreamAuthorizationInfo para)
		{
			return null;
		}

		public Task<bool> InitChatAsync(StreamAuthorizationInfo para)
		{
			return Task.Run(()=> 
			{
				return false;
			});
		}

		public Task CloseChatAsync()
		{
			return Task.Run(() =>
			{
				return false;
			});
		}
		

		public Task<bool> SendChatMessageAsync(string msg)
		{
			return Task.Run(() => 
			{
				return false;
			});
		}
		
		public void Deauthorize()
		{
		}
	}
}
