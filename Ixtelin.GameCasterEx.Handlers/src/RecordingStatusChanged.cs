/*
 * Deserializes a RecordingStatus from JSON and raises the recording-status-changed notification on
 * the service instance, returning no result.
 */
using Ixtelin.GameCaster.Common.Capture;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCasterEx.Handlers
{
	[Export("RecordingStatusChanged", typeof(IHandler))]
	class RecordingStatusChanged : BaseHandler
	{
		/// <summary>
		/// This is a synchronous override, so RaiseRecordingStatusChanged has returned before this
		/// handler does.
		/// </summary>
		protected override HandleResult HandleSync(string data)
		{
			RecordingStatus status = JsonHelper.JsonDeserialize<RecordingStatus>(data);
			InterProcessService.LastestInstance.RaiseRecordingStatusChanged(status);
			return null;
		}
	}
}
