/*
 * Handles ShareServiceShareText by reading a title, a description and a platform from a JSON
 * payload. It awaits ShareText on the share service and replies with that success value as JSON.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common.InputInterface;
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;

namespace Ixtelin.GameCasterEx.Handlers
{

    [Export("ShareServiceShareText", typeof (IHandler))]
    class ShareServiceShareText : BaseHandler
    {
        public override async Task<HandleResult> HandleAsync(string data)
        {
            var interProcessService = InterProcessService.LastestInstance;
            var service = interProcessService.ShareService;
            // With no share service the payload is never parsed, and the handler returns null
            // instead of a result.
            if (service == null)
                return null;
            // The members are bound at runtime through dynamic, so a missing or unconvertible
            // field fails on these lines rather than at compile time.
            dynamic config = JsonHelper.JsonDeserialize<dynamic>(data);
            string title = config.Title;
            string desc = config.Desc;
            SharePlatform platform = config.Platform;
            var success = await service.ShareText(title, desc, platform);
            return new HandleResult(HandleResultType.JSON, success);
        }
    }
}
