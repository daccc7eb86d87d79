/*
 * Base class for navigable pages that supplies default implementations of Prism's navigation,
 * activation and lifetime interfaces plus the project's page interfaces. By default a page accepts
 * every navigation request and reports itself as the target for any navigation to its view. It is
 * neither kept alive nor cached, and it does nothing on navigation, refresh, initialize or
 * release. Subclasses override the virtual members they need.
 */
using System;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Regions;
using MelraZo.Common.Common;

namespace MelraZo.Common.Navigation
{
    public class PageBase : BindableBase, INavigationAware, INavigationJournalAware, IConfirmNavigationRequest, IActiveAware, IRegionMemberLifetime, IPageCache, IPageRefresh, IPageLifetime, IRelease
    {
        #region IsReloadForRefresh 属性

        private bool _isReloadForRefresh;
        /// <summary>
        /// 是否是Refresh操作，
        /// 如果是，一些初始化过程可以跳过。
        /// </summary>
        public bool IsReloadForRefresh
        {
            get { return _isReloadForRefresh; }
            protected set { _isReloadForRefresh = value; }
        }

        #endregion

        #region IActiveAware接口实现

        private bool _isActive;
        public virtual bool IsActive
        {
            get { return _isActive; }
            set
            {
                // Setting the same value again raises no IsActiveChanged event; only real changes
                // notify.
                if (_isActive == value)
                {
                    return;
                }

                _isActive = value;
                OnIsActiveChanged();
            }
        }

        public virtual bool KeepAlive
        {
            // False lets Prism remove the view from its region when it is deactivated; override to
            // keep it.
            get { return false; }
        }

        public virtual bool IsCache
        {
            get { return false; }
        }

        public event EventHandler IsActiveChanged;

        protected virtual void OnIsActiveChanged()
        {
            // Copying the handler to a local before the null check avoids a race with an
            // unsubscribe on another thread.
            var handler = IsActiveChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region IConfirmNavigationRequest接口实现

        /// <summary>
        /// 确认完成导航请求
        /// 页面在这个时候判断是否可以导航
        /// </summary>
        /// <param name="navigationContext"></param>
        /// <param name="continuationCallback">
        /// 将判断的结果回调给切换器
        /// 如果是取消导航，回调结果是false
        /// 如果是接受导航，回调结果是true
        /// </param>
        public virtual void ConfirmNavigationRequest(
            NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            // Accepts at once; overrides pass false to the callback to cancel the navigation.
            continuationCallback(true);
        }

        #endregion

        #region INavigationAware接口实现

        public virtual bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // True makes Prism reuse an existing instance of this view in the region instead of
            // creating a new one.
            return true;
        }

        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        #endregion

        #region INavigationJournalAware接口实现

        private NavigationActions _navigationAction;
        /// <summary>
        /// Plain storage for the action, such as Back, Forward or Refresh, of the navigation that
        /// reached this page; this class never sets it itself.
        /// </summary>
        public NavigationActions NavigationAction
        {
            get { return _navigationAction; }
            set { _navigationAction = value; }
        }

        #endregion

        #region IPageRefresh接口实现

        public virtual void Refresh()
        {
        }

        #endregion

        #region 生命周期

        public virtual void Initialize()
        {
        }

        public virtual void Release()
        {
        }

        #endregion
    }
}
