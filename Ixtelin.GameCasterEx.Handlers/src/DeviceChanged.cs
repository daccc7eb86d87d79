/*
 * Applies a full configuration received as JSON to the running service instance and returns no
 * result.
 */
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Configs;

namespace Ixtelin.GameCasterEx.Handlers
{
	/// <summary>
	/// The two exports register this one handler under both contract names, so a ConfigChanged
	/// message is handled exactly like DeviceChanged.
	/// </summary>
	[Export("DeviceChanged", typeof(IHandler))]
	[Export("ConfigChanged", typeof(IHandler))]
	class DeviceChanged : BaseHandler
	{
		public override async System.Threading.Tasks.Task<HandleResult> HandleAsync(string data)
		{
			AllConfig config = JsonHelper.JsonDeserialize<AllConfig>(data);
			await InterProcessService.LastestInstance.SetConfigAsync(config, false);
			return null;
		}
	}
}
