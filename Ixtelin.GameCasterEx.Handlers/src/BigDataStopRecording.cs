/*
 * Reads a game name, record time and trigger from a JSON payload and forwards them to the big-data
 * service to stop recording.
 */
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Capture;
using Ixtelin.GameCaster.Common.Models;

namespace Ixtelin.GameCasterEx.Handlers
{
	[Export("BigDataStopRecording", typeof(IHandler))]
	class BigDataStopRecording : BaseHandler
	{
		public override async System.Threading.Tasks.Task<HandleResult> HandleAsync(string data)
		{
			// The payload is dynamic, so each field converts to its declared type only at runtime,
			// when it is assigned below.
			var temp = JsonHelper.JsonDeserialize<dynamic>(data);
			string gameName = temp.GameName;
			System.TimeSpan time = temp.RecordTime;
			TriggerType trigger = temp.Trigger;
			await InterProcessService.LastestInstance.BigDataService.StopRecordingAsync(gameName, time, trigger);
			return null;
		}
	}
}
