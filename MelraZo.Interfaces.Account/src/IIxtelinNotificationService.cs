/*
 * Contract for a notification store with an asynchronous InitializeAsync and a read-only
 * IsInitialized flag for checking readiness. Once set up, it returns the current notifications as
 * a list and can show or dismiss single notifications. It can also clear everything and refresh
 * asynchronously. Disposal comes through IDisposable rather than a declared Dispose member.
 */
using MelraZo.Interfaces.Account.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelraZo.Interfaces.Account
{
    public interface IIxtelinNotificationService : IDisposable
    {
        #region Properties
        bool IsInitialized
        {
            get;
        }
        #endregion

        #region Methods
        /// <summary>
        /// 服务初始化
        /// </summary>
        /// <returns></returns>
        Task InitializeAsync();

        /// <summary>
        /// 获取所有Notification
        /// </summary>
        /// <returns></returns>
        List<IxtelinNotification> GetNotifications();

        /// <summary>
        /// 显示Notification
        /// </summary>
        /// <param name="ixtelinNotification"></param>
        /// <returns></returns>
        Task ShowNotification(IxtelinNotification ixtelinNotification);

        /// <summary>
        /// 删除Notification
        /// </summary>
        /// <param name="ixtelinNotification"></param>
        Task DismissNotification(IxtelinNotification ixtelinNotification);

        /// <summary>
        /// 清空
        /// </summary>
        void Clear();

        Task RefreshAsync();
        #endregion
    }
}
