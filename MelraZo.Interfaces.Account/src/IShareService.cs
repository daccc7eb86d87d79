using MelraZo.Interfaces.Account.Model;
using System;
using System.Threading.Tasks;

namespace MelraZo.Interfaces.Account
{
    /// <summary>
    /// Share entry point. The result arrives through the callback, not through the returned Task.
    /// </summary>
    public interface IShareService
    {
        /// <summary>
        /// 分享图片
        /// </summary>
        /// <param name="path"></param>
        /// <param name="platform"></param>
        /// <param name="ShareResultCallback"></param>
        /// <returns></returns>
        Task SharePicture(string path, ThirdpartPlatforms platform, Action<bool> ShareResultCallback = null);

        /// <summary>
        /// 分享视频
        /// </summary>
        /// <param name="path"></param>
        /// <param name="platform"></param>
        /// <param name="ShareResultCallback"></param>
        /// <returns></returns>
        Task ShareVideo(string path, ThirdpartPlatforms platform, Action<bool> ShareResultCallback = null);

        /// <summary>
        /// 分享Media
        /// </summary>
        /// <param name="mediaInfo">MediaInfo</param>
        /// <param name="platform"></param>
        /// <param name="ShareResultCallback"></param>
        /// <returns></returns>
        Task ShareMedia(object mediaInfo, ThirdpartPlatforms platform, Action<bool> ShareResultCallback = null);
    }
}
