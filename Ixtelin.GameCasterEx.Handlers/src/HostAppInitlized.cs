/*
 * Reads an integer from the JSON payload and passes it to ToClientInitializeRemoteGameCaster on
 * the service instance, returning no result.
 */
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common.Serializer;

namespace Ixtelin.GameCasterEx.Handlers
{
	[Export("HostAppInitlized", typeof(IHandler))]
	class HostAppInitlized : BaseHandler
	{
		/// <summary>
		/// Runs synchronously, because nothing here is awaited.
		/// </summary>
		protected override HandleResult HandleSync(string data)
		{
			int activityParam = JsonHelper.JsonDeserialize<int>(data);
			InterProcessService.LastestInstance.ToClientInitializeRemoteGameCaster(activityParam);
			return null;
		}
	}
}
