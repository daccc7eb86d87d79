/*
 * Handles ShowUpgradToPro by awaiting ShowUpgradToPro on the activation info service of
 * InterProcessService.LastestInstance. The payload is ignored.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common.InputInterface;
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;

namespace Ixtelin.GameCasterEx.Handlers
{

    [Export("ShowUpgradToPro", typeof (IHandler))]
    class ShowUpgradToPro : BaseHandler
    {
        public override async Task<HandleResult> HandleAsync(string data)
        {
            var interProcessService = InterProcessService.LastestInstance;
            var api = interProcessService.ActivationInfoService;
            // Returns null when no activation info service is set. Otherwise the reply is a JSON
            // result carrying null.
            if (api == null)
                return null;
            await api.ShowUpgradToPro();
            return new HandleResult(HandleResultType.JSON, null);
        }
    }
}
