/*
 * Replaces the watermark position in the common config with a WatermarkPosition deserialized from
 * JSON.
 */
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Models;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetWatermarkPositionHandler : BaseHandler
    {
        public override string Command { get { return "SetWatermarkPosition"; } }

        protected override HandleResult DoExecute(int pid, string json)
        {
            WatermarkPosition result = JsonHelper.JsonDeserialize<WatermarkPosition>(json);
            // A failed deserialization keeps the old position; otherwise the whole object is
            // swapped in, not copied field by field. Null is returned either way.
            if (result == null) return null;

            FPSConfigManager.AllConfig.CommonConfig.WatermarkPosition = result;

            return null;
        }
    }
}
