using MelraZo.Interfaces.Account.Model;
using System.Threading.Tasks;

namespace MelraZo.Interfaces.Account
{
    /// <summary>
    /// IsInitializing lets callers avoid starting a second InitializeAsync.
    /// </summary>
    public interface IIxtelinUpdateService
    {
        #region 属性
        /// <summary>
        /// 是否已经初始化
        /// </summary>
        bool IsInitialized
        {
            get;
        }

        /// <summary>
        /// 是否正在初始化
        /// </summary>
        bool IsInitializing
        {
            get;
        }

        #endregion

        #region 方法
        /// <summary>
        /// 服务初始化
        /// </summary>
        /// <returns></returns>
        Task InitializeAsync();

        /// <summary>
        /// 如果有更新，显示更新Toast
        /// 如果没有更新，显示当前没有更新的Toast
        /// </summary>
        /// <returns></returns>
       Task ShowUpdate();

        /// <summary>
        /// 获取更新信息
        /// </summary>
        /// <returns></returns>
        Task<UpdateInfo> GetUpdateInfo();

        #endregion
    }
}
