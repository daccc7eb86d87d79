/*
 * Looks up the game name for a process id sent as JSON and returns that name as a successful
 * result.
 */
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common.Serializer;

namespace Ixtelin.GameCasterEx.Handlers
{
	[Export("GetGameName", typeof(IHandler))]
	class GetGameName : BaseHandler
	{
		public override async System.Threading.Tasks.Task<HandleResult> HandleAsync(string data)
		{
			// The payload is a bare JSON number; for example, the text 1234 gives process id 1234.
			var processId = await JsonHelper.JsonDeserializeAsync<int>(data);
			string gameName = await InterProcessService.LastestInstance.GamesManagerService.GetGameNameAsync(processId);
			HandleResult result = new HandleResult(HandleResultType.Success, gameName);
			return result;
		}
	}
}
