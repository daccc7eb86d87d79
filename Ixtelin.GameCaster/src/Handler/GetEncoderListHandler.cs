/*
 * Returns the cached encoder list as text. Each entry from GetCacheEncoderListAsync is converted
 * with ToString, and the strings go back in a successful HandleResult.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class GetEncoderListHandler:BaseHandler
    {
        public override string Command
        {
            get
            {
                return "GetEncoderList";
            }
        }
        async protected override Task<Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            // ToList builds the list immediately, so the result holds fixed strings rather than a
            // deferred query over the cache.
            var encoderList = (await FPSService.Instance.GetCacheEncoderListAsync()).Select(m => m.ToString()).ToList();
            return new Models.HandleResult(true, encoderList);
        }
    }
}
