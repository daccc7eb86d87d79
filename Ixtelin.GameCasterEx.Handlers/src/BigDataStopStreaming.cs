/*
 * Reads a game name, record time, platform and trigger from a JSON payload and forwards them to
 * the big-data service to stop streaming.
 */
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Capture;
using Ixtelin.GameCaster.Common.Models;

namespace Ixtelin.GameCasterEx.Handlers
{
	[Export("BigDataStopStreaming", typeof(IHandler))]
	class BigDataStopStreaming : BaseHandler
	{
		public override async System.Threading.Tasks.Task<HandleResult> HandleAsync(string data)
		{
			var temp = JsonHelper.JsonDeserialize<dynamic>(data);
			string gameName = temp.GameName;
			// The time comes from the RecordTime field, the same name the stop-recording handler
			// reads; each dynamic field converts when assigned.
			System.TimeSpan time = temp.RecordTime;
			string platform = temp.Platform;
			TriggerType trigger = temp.Trigger;
			await InterProcessService.LastestInstance.BigDataService.StopStreamingAsync(gameName, time, platform, trigger);
			return null;
		}
	}
}
