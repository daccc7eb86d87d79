/*
 * Holds a user ID and token passed to Initialize and answers an asynchronous permission query.
 */
using System.Threading.Tasks;

namespace MelraZo.Interfaces.Account
{
    public interface IWhitelistService
    {
        void Initialize(string userID, string userToken);

        /// <summary>
        /// 判断是否有权限使用视频和直播功能
        /// </summary>
        /// <returns></returns>
        Task<bool> GetIsHasPermissionAsync();
    }
}
