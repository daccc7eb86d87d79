using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using MelraZo.Interfaces.Account.Model;

namespace MelraZo.Interfaces.Account
{
    /// <summary>
    /// Tray integration and the center window. Implementations are disposed through IDisposable.
    /// </summary>
    public interface IIxtelinCenterService : IDisposable
    {
        #region Properties

        bool IsInitialized
        {
            get;
        }

        /// <summary>
        /// Reports the service's own view of connectivity.
        /// </summary>
        bool IsNetworkUp
        {
            get;
        }

        #endregion

        #region Methods

        /// <summary>
        /// 初始化服务
        /// </summary>
        void Initialize();

        /// <summary>
        /// 初始化托盘
        /// </summary>
        Task InitializeSystray();

        /// <summary>
        /// 设置托盘里面是否有游戏
        /// 这个只是显示的逻辑
        /// 游戏库格栅和小卡片切换时调用
        /// </summary>
        /// <param name="isBoosted"></param>
        /// <returns></returns>
        Task SetBoostStatus(bool isBoosted);

        /// <summary>
        /// 设置托盘中的游戏
        /// </summary>
        /// <param name="games"></param>
        Task SetGames(IEnumerable<SystrayGame> games);

        /// <summary>
        /// 获取游戏数量
        /// </summary>
        int GetGamesCount();

        /// <summary>
        /// 根据游戏EntryID判断游戏是否在Systray托盘中
        /// </summary>
        /// <param name="entryID"></param>
        /// <returns></returns>
        bool IsGameInSystray(Guid entryID);

        /// <summary>
        /// 修改游戏封面
        /// </summary>
        /// <param name="entryID"></param>
        /// <param name="cover"></param>
        /// <returns></returns>
        Task ModifyGameCover(Guid entryID, Bitmap cover);

        /// <summary>
        /// 清空游戏集合
        /// </summary>
        Task ClearGames();

        /// <summary>
        /// 打开RC界面
        /// </summary>
        Task OpenIxtelinCenter(IxtelinCenterPageNames pageName);

        /// <summary>
        /// 打开反馈页面
        /// </summary>
        /// <param name="feedbackCategory"></param>
        void OpenFeedback(UserFeedbackCategories feedbackCategory);

        /// <summary>
        /// 通过托盘弹出Toast
        /// </summary>
        /// <param name="title"></param>
        /// <param name="content"></param>
        /// <param name="icon"></param>
        /// <returns></returns>
        Task OpenSystrayNotification(string title, string content, IxtelinSystrayNotificationIcons icon);
        #endregion
    }
}
