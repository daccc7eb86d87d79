/*
 * Pairs an OSVersion with a TweakItems list, whose TweakItem type comes from
 * MelraZo.Interfaces.Booster.Model.
 */
using MelraZo.Interfaces.Booster.Model;

namespace MelraZo.Services.Booster.Model
{
    public class TweakInfomation
    {
        /// <summary>
        /// 系统版本
        /// </summary>
        public OSVersion System { get; set; }
        /// <summary>
        /// 注册表选项
        /// </summary>
        public TweakItems TweakItems { get; set; }
    }
}
