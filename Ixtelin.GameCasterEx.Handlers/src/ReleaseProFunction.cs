/*
 * Calls ReleaseProFunction on the activation-info service when that service exists; the result is
 * null either way.
 */
using Ixtelin.GameCaster.Common.InputInterface;
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCasterEx.Handlers
{
	[Export("ReleaseProFunction", typeof(IHandler))]
	class ReleaseProFunction : BaseHandler
	{
		public override async System.Threading.Tasks.Task<HandleResult> HandleAsync(string data)
		{
			IActivationInfoService service = InterProcessService.LastestInstance.ActivationInfoService;
			// With no service, the awaited call is skipped and the returned value gives no sign of
			// it.
			if(service == null) return null;
			await service.ReleaseProFunction();
			return null;
		}
	}
}
