/*
 * Logs out of the share platform named in the JSON payload through the share service and returns
 * the boolean outcome as a successful result.
 */
using Ixtelin.GameCaster.Common.InputInterface;
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.GameCasterEx.Handlers
{
    [Export("ShareServiceLogout", typeof(IHandler))]
    class ShareServiceLogout : BaseHandler
    {
        public override async Task<HandleResult> HandleAsync(string data)
        {
            IShareService service = InterProcessService.LastestInstance.ShareService;
            if (service == null) return null;
            SharePlatform platform = JsonHelper.JsonDeserialize<SharePlatform>(data);
            // Success wraps whatever flag Logout returns, so a caller must read the boolean to
            // learn the outcome.
            bool result = await service.Logout(platform);
            return new HandleResult(HandleResultType.Success, result);
        }
    }
}
