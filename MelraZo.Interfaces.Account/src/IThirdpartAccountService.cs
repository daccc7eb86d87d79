using MelraZo.Interfaces.Account.Model;
using System.Threading.Tasks;

namespace MelraZo.Interfaces.Account
{
    /// <summary>
    /// Per-platform login. The returned account holds the platform's tokens.
    /// </summary>
    public interface IThirdpartAccountService
    {
        /// <summary>
        /// 获取账号
        /// </summary>
        /// <param name="platform"></param>
        /// <returns></returns>
        Task<ThirdpartAccount> GetAccountAsync(ThirdpartPlatforms platform);

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="platform"></param>
        /// <returns></returns>
        Task<ThirdpartAccount> LoginAsync(ThirdpartPlatforms platform);

        /// <summary>
        /// 登出第三方平台
        /// </summary>
        /// <param name="platform"></param>
        /// <returns></returns>
        Task LogoutAsync(ThirdpartPlatforms platform);
    }
}
