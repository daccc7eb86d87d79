/*
 * Exported through MEF as an IHandler under the contract name GameFocusChanged, it reads a JSON
 * boolean from the payload and passes it synchronously to RaiseGameFocusChanged on
 * InterProcessService.LastestInstance, returning null.
 */
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;

namespace Ixtelin.GameCasterEx.Handlers
{
    [Export("GameFocusChanged", typeof(IHandler))]
    internal class GameFocusChanged : BaseHandler
    {
        protected override HandleResult HandleSync(string data)
        {
            var focused = JsonHelper.JsonDeserialize<bool>(data);
            InterProcessService.LastestInstance.RaiseGameFocusChanged(focused);
            return null;
        }
    }
}
