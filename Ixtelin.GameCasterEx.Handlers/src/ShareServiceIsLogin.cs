/*
 * Asks the share service whether it is logged in to the platform named in the JSON payload and
 * returns that flag as a successful result.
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
    [Export("ShareServiceIsLogin", typeof(IHandler))]
    class ShareServiceIsLogin : BaseHandler
    {
        public override async Task<HandleResult> HandleAsync(string data)
        {
            IShareService service = InterProcessService.LastestInstance.ShareService;
            // With no share service, the payload is left unparsed and the handler returns null,
            // not a result carrying false.
            if (service == null) return null;
            SharePlatform platform = JsonHelper.JsonDeserialize<SharePlatform>(data);
            bool result = await service.IsLogin(platform);
            return new HandleResult(HandleResultType.Success, result);
        }
    }
}
