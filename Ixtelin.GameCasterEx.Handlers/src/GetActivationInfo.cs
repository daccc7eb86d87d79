/*
 * Fetches activation data from the activation-info service and returns it as a successful result.
 */
using Ixtelin.GameCaster.Common.InputInterface;
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCasterEx.Handlers
{
	[Export("GetActivationInfo", typeof(IHandler))]
	class GetActivationInfo : BaseHandler
	{
		public override async System.Threading.Tasks.Task<HandleResult> HandleAsync(string data)
		{
			IActivationInfoService service = InterProcessService.LastestInstance.ActivationInfoService;
			// When no activation-info service is available, the handler returns null rather than a
			// Failure result.
			if(service == null) return null;
			ActivationData info = await service.GetActivationInfo();
			return new HandleResult(HandleResultType.Success, info);
		}
	}
}
