/*
 * Keeps back and forward navigation history for one region, with the last element of each list as
 * its top. RecordNavigation handles navigations started elsewhere, pushing the current entry onto
 * the back list and clearing the forward list. GoBack, GoForward and Refresh re-navigate through
 * NavigationTarget and change history only when that navigation reports success. The
 * isNavigatingInternal flag keeps navigations started by this journal from also being recorded as
 * new ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;

namespace MelraZo.Common.Navigation
{
    /// <summary>
    /// 为每个Region（通过issutecache控制）独立维护一份这样的历史纪录。
    /// 为什么要为每个Region单独维护navigation raw data，而不是作为一个History service当做比较合理？
    /// 因为每个region需要响应用户操作open object更新navigation raw data。
    /// </summary>
    [Export(typeof(IRegionNavigationJournal))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MelraZoRegionNavigationJournal : IRegionNavigationJournalEx, IRegionNavigationJournal
    {
        #region 数据

        /// <summary>
        /// The NonShared export gives each importer its own journal, so these lists are never
        /// shared between regions.
        /// </summary>
        private List<IRegionNavigationJournalEntry> backStack = new List<IRegionNavigationJournalEntry>();
        private List<IRegionNavigationJournalEntry> forwardStack = new List<IRegionNavigationJournalEntry>();

        #endregion

        #region NavigationTarget 属性

        /// <summary>
        /// Must be set before GoBack, GoForward or Refresh is called; InternalNavigate calls
        /// RequestNavigate on it.
        /// </summary>
        public INavigateAsync NavigationTarget
        {
            get;
            set;
        }

        #endregion

        #region CurrentEntry 属性

        public IRegionNavigationJournalEntry CurrentEntry
        {
            get;
            private set;
        }

        #endregion

        #region CanGoBack 属性

        public bool CanGoBack
        {
            get
            {
                return backStack.Count > 0;
            }
        }

        #endregion

        #region CanGoForward 属性

        public bool CanGoForward
        {
            get
            {
                return forwardStack.Count > 0;
            }
        }

        #endregion

        #region CanRefresh 属性

        public bool CanRefresh
        {
            get
            {
                return CurrentEntry != null;
            }
        }

        #endregion

        #region 成员方法

        private bool isNavigatingInternal;

        public void GoBack()
        {
            if (CanGoBack)
            {
                // The entry is only read here and removed once navigation succeeds, so a cancelled
                // navigation leaves history unchanged. For example, back [A, B] with current C
                // becomes back [A], forward [C], current B.
                var entry = this.backStack[this.backStack.Count - 1];

                entry.SetNavigationAction(NavigationActions.Back);

                this.InternalNavigate(
                    entry,
                    result => 
                    {
                        if (result)
                        {
                            // Null when nothing has been recorded yet, in which case nothing is
                            // pushed forward.
                            if (CurrentEntry != null)
                            {
                                this.forwardStack.Add(CurrentEntry);
                            }

                            this.backStack.RemoveAt(this.backStack.Count - 1);

                            this.CurrentEntry = entry;
                        }
                    });
            }
        }

        public void GoForward()
        {
            if (CanGoForward)
            {
                var entry = this.forwardStack[this.forwardStack.Count - 1];

                entry.SetNavigationAction(NavigationActions.Forward);

                this.InternalNavigate(
                    entry,
                    result =>
                    {
                        if (result)
                        {
                            if (CurrentEntry != null)
                            {
                                this.backStack.Add(CurrentEntry);
                            }

                            this.forwardStack.RemoveAt(this.forwardStack.Count - 1);

                            this.CurrentEntry = entry;
                        }
                    });
            }
        }

        public void Refresh()
        {
            if (CanRefresh)
            {
                var entry = CurrentEntry;

                entry.SetNavigationAction(NavigationActions.Refresh);
                // Revisits the current entry and ignores the result, leaving both lists and
                // CurrentEntry unchanged.
                this.InternalNavigate(
                    entry,
                    result => { });
            }
        }

        public void RecordNavigation(IRegionNavigationJournalEntry entry)
        {
            // Skipped while this journal drives the navigation; otherwise a back or forward move
            // would be recorded as a new visit and clear the forward list.
            if (!this.isNavigatingInternal)
            {
                if (CurrentEntry != null)
                {
                    this.backStack.Add(CurrentEntry);
                }

                // Any new navigation discards forward history.
                this.forwardStack.Clear();
                this.CurrentEntry = entry;
            }
        }

        public void Clear()
        {
            // Afterwards CanGoBack, CanGoForward and CanRefresh are all false, as in a new
            // journal.
            CurrentEntry = null;
            this.backStack.Clear();
            this.forwardStack.Clear();
        }

        /// <summary>
        /// 清除所有返回历史
        /// </summary>
        public void ClearBack()
        {
            this.backStack.Clear();
        }

        /// <summary>
        /// 清除所有前进历史
        /// </summary>
        public void ClearForward()
        {
            this.forwardStack.Clear();
        }

        private void InternalNavigate(
            IRegionNavigationJournalEntry entry, Action<bool> callback)
        {
            // Stays set until the navigation callback arrives; RecordNavigation calls made in
            // between are ignored.
            this.isNavigatingInternal = true;

            NavigationTarget.RequestNavigate(
                entry.Uri,
                navigationResult =>
                {
                    this.isNavigatingInternal = false;
                    // With no result value the caller's callback is skipped and history stays as
                    // it was, though the flag is still cleared.
                    if (navigationResult.Result.HasValue)
                    {
                        callback(navigationResult.Result.Value);
                    }
                },
                entry.Parameters);
        }

        #endregion
    }
}
