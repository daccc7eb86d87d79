/*
 * Calls OcuppyProFuncion on the activation-info service and returns null whether or not that
 * service exists.
 */
using Ixtelin.GameCaster.Common.InputInterface;
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCasterEx.Handlers
{
	[Export("OcuppyProFuncion", typeof(IHandler))]
	class OcuppyProFuncion : BaseHandler
	{
		public override async System.Threading.Tasks.Task<HandleResult> HandleAsync(string data)
		{
			IActivationInfoService service = InterProcessService.LastestInstance.ActivationInfoService;
			// Both paths return null, so the result does not show whether the call was made.
			if(service == null) return null;
			await service.OcuppyProFuncion();
			return null;
		}
	}
}
