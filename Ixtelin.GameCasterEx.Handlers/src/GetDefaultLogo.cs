/*
 * Asks the config manager for the default logo file path and wraps it in a Success result; the
 * incoming data string is never read.
 */
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCasterEx.Handlers
{
	[Export("GetDefaultLogo", typeof(IHandler))]
	class GetDefaultLogo : BaseHandler
	{
		public override async System.Threading.Tasks.Task<HandleResult> HandleAsync(string data)
		{
			string filePath = await InterProcessService.LastestInstance.ConfigManager.GetDefaultLogo();
			HandleResult result = new HandleResult(HandleResultType.Success, filePath);
			return result;
		}
	}
}
