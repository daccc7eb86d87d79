using MelraZo.Interfaces.Account.Model;
using System;
using System.Threading.Tasks;

namespace MelraZo.Interfaces.Account
{
    /// <summary>
    /// Client for one platform. Init selects the platform and must be called before the other
    /// members.
    /// </summary>
    public interface IShareClient
    {
        /// <summary>
        /// 分享平台
        /// </summary>
        /// <param name="platform"></param>
        void Init(ThirdpartPlatforms platform);

        /// <summary>
        /// 是否登录第三方账号
        /// </summary>
        /// <returns></returns>
        Task<bool> IsLogin();

        /// <summary>
        /// 登录第三方账号
        /// </summary>
        /// <returns></returns>
        Task<bool> Login();

        /// <summary>
        /// 退出第三方账号
        /// </summary>
        /// <returns></returns>
        Task<bool> Logout();

        /// <summary>
        /// 分享文字
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        Task<bool> ShareText(string text);

        /// <summary>
        /// 分享图片
        /// </summary>
        /// <param name="FullPath"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        Task SharePicture(string FullPath, string description);

        /// <summary>
        /// 分享视频
        /// </summary>
        /// <param name="FullPath"></param>
        /// <param name="title"></param>
        /// <param name="description"></param>
        /// <param name="category">分享至twitch需要手动提供视频分类，例：Overwatch、World of Tanks</param>
        /// <returns></returns>
        Task ShareVideo(string FullPath, string title, string description, string category = "");

        /// <summary>
        /// 释放资源
        /// </summary>
        void Dispose();

        /// <summary>
        /// Cancels an upload that is in progress. The result is reported through ShareCompleted.
        /// </summary>
        void CancelSharePicture();
        void CancelShareVideo();

        /// <summary>
        /// Raised during uploads, and raised once when they finish.
        /// </summary>
        event EventHandler<ShareProgress> ShareProgressChanged;
        event EventHandler<ShareResult> ShareCompleted;
    }
}
