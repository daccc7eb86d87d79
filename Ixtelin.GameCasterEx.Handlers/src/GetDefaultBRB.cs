/*
 * Asks the config manager for the default BRB file path and wraps it in a Success result; the
 * incoming data string is never read.
 */
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCasterEx.Handlers
{
	[Export("GetDefaultBRB", typeof(IHandler))]
	class GetDefaultBRB : BaseHandler
	{
		public override async System.Threading.Tasks.Task<HandleResult> HandleAsync(string data)
		{
			string filePath = await InterProcessService.LastestInstance.ConfigManager.GetDefaultBRB();
			HandleResult result = new HandleResult(HandleResultType.Success, filePath);
			return result;
		}
	}
}
