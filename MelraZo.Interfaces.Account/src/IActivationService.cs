/*
 * Contract for Pro activation. Callers can read ActivationData, activate a key, verify the
 * activation, occupy or release the Pro function, and set a display-only Pro flag.
 */
using MelraZo.Interfaces.Account.Model;
using System;
using System.Threading.Tasks;

namespace MelraZo.Interfaces.Account
{
    public interface IActivationService
    {
        /// <summary>
        /// The token comes as a Func&lt;string&gt;, so the implementation can ask for a current
        /// token each time instead of holding one fixed string.
        /// </summary>
        void SetUser(string accountName, Func<string> GetTokenfunc);

        /// <summary>
        /// 获取当前激活信息
        /// </summary>
        /// <returns></returns>
        [Obsolete]
        ActivationData GetActivationInfo();
        /// <summary>
        /// Async counterpart of the obsolete synchronous GetActivationInfo; both return
        /// ActivationData.
        /// </summary>
        Task<ActivationData> GetActivationInfoAsync();

        /// <summary>
        /// 占用Pro功能
        /// </summary>
        Task OcuppyProFuncion();

        /// <summary>
        /// 释放Pro功能
        /// </summary>
        Task ReleaseProFunction();

        /// <summary>
        /// 设置本地记录的PRO激活状态（仅用于显示，不检查）
        /// </summary>
        /// <returns></returns>
        void SetTempProStatus(bool isPro);

        void Dispose();

        Task Verify();
        Task<bool> Active(string key);
    }
}
