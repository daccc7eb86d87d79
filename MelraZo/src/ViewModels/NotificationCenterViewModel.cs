/*
 * Drives the in-app notification pop-ups for two sources: messages from the Ixtelin notification
 * service and ZSilver reward offers from the deals side. The constructor resolves its services
 * from IocService and subscribes handlers on the UI thread to the message added, removed, updated
 * and initialized events, and to the reward event. Each pop-up is an IInteractionRequestAware
 * handle returned by AppNotificationService.Show and kept in a list per source. Later events
 * search these lists by ID or reward fields to refresh or finish a pop-up. Rewards the user closed
 * are remembered so that later reward events skip them, and clicks lead to the service's center or
 * to the rewards page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Ixtelin.Common.Extensions;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Event;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Interfaces.Deals.Events;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Interfaces.Deals.Modes;
using MelraZo.Interfaces.Games.Interfaces;
using MelraZo.Interfaces.Games.Models;
using MelraZo.Toolkit.Interactivity;
using MelraZo.Views;

namespace MelraZo.ViewModels
{
    /// <summary>
    /// With the NonShared creation policy, MEF makes a new instance for each import, so each
    /// instance subscribes its own handlers and keeps its own lists.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NotificationCenterViewModel : BindableBase
    {
        /// <summary>
        /// The initialized event is subscribed before IsInitialized is checked. A service that
        /// finishes later is handled by the event, and one that had already finished is handled by
        /// the direct call at the end.
        /// </summary>
        public NotificationCenterViewModel()
        {
            _accountService = IocService.GetInstance<IAccountService>();
            _gamesService = IocService.GetInstance<IGamesService>();
            _dealsService = IocService.GetInstance<IDealsService>();
            _ixtelinNotificationService = IocService.GetInstance<IIxtelinNotificationService>();
            //Subscribe IxtelinNotificationChanged
            EventService.GetEvent<IxtelinNotificationAddedEvent>().Subscribe(OnIxtelinNotificationAdded, ThreadOption.UIThread);
            EventService.GetEvent<IxtelinNotificationRemovedEvent>().Subscribe(OnIxtelinNotificationRemoved, ThreadOption.UIThread);
            EventService.GetEvent<IxtelinNotificationUpdatedEvent>().Subscribe(OnIxtelinNotificaationUpdated, ThreadOption.UIThread);
            EventService.GetEvent<IxtelinNotificationServiceInitializedEvent>().Subscribe(OnIxtelinNotificationServiceInitialized, ThreadOption.UIThread);
            //Subscribe ZSilverReward
            EventService.GetEvent<DealsUserZSilverRewardEvent>().Subscribe(OnDealsUserZSilverRewardEvent, ThreadOption.UIThread);

            // The initialized event has already fired in this case, so the handler is called
            // directly; it ignores its argument, which is why null is passed.
            if (_ixtelinNotificationService.IsInitialized)
            {
                OnIxtelinNotificationServiceInitialized(null);
            }
        }

        /// <summary>
        /// Returns the collection held by AppNotificationService, not this class's lists, so the
        /// bound view reads whatever that service holds.
        /// </summary>
        public IEnumerable<object> Notifications
        {
            get
            {
                return AppNotificationService.Notifications;
            }
        }

        #region IxtelinNotification

        /// <summary>
        /// A failure in GetNotifications is logged and nothing is shown. Only messages with status
        /// New, Read or Tasked get a pop-up, and any other status is skipped.
        /// </summary>
        private void OnIxtelinNotificationServiceInitialized(object none)
        {
            List<IxtelinNotification> ixtelinNotifications = null;

            try
            {
                ixtelinNotifications = _ixtelinNotificationService.GetNotifications();
            }
            catch (Exception ex)
            {
                LogService.Error("GetNotifications failed.\r\n{0}".FormatWith(ex), "OnIxtelinNotificationServiceInitialized");
                return;
            }

            foreach (IxtelinNotification notification in ixtelinNotifications)
            {
                if (notification.Status == IxtelinNotificationStatuses.New || notification.Status == IxtelinNotificationStatuses.Read || notification.Status == IxtelinNotificationStatuses.Tasked)
                {
                    ShowIxtelinNotification(notification);
                }
            }
        }

        /// <summary>
        /// Uses the same status filter as the initialization path, applied to a batch of newly
        /// added messages; each message that passes gets its own pop-up and cache entry.
        /// </summary>
        private void OnIxtelinNotificationAdded(List<IxtelinNotification> addedList)
        {
            foreach (IxtelinNotification notification in addedList)
            {
                if (notification.Status == IxtelinNotificationStatuses.New || notification.Status == IxtelinNotificationStatuses.Read || notification.Status == IxtelinNotificationStatuses.Tasked)
                {
                    ShowIxtelinNotification(notification);
                }
            }
        }

        /// <summary>
        /// Each removed message finishes its pop-up if one is cached; a message that was never
        /// shown, for example because of its status, is not found and is ignored.
        /// </summary>
        private void OnIxtelinNotificationRemoved(List<IxtelinNotification> removedList)
        {
            foreach (IxtelinNotification notification in removedList)
            {
                CloseIxtelinNotification(notification);
            }
        }

        /// <summary>
        /// Swaps the new message object into the cached wrapper with the same ID and calls Refresh
        /// when the entry is an IxtelinNotificationViewModel. An update for a message with no
        /// pop-up is ignored, so a status change to New does not create one here.
        /// </summary>
        private void OnIxtelinNotificaationUpdated(IxtelinNotification item)
        {
            // The cast holds because ShowIxtelinNotification is the only method that adds to this
            // cache, and it always stores an IxtelinNotificationWrapper.
            IInteractionRequestAware notificationInCache = _ixtelinNotificationCache.FirstOrDefault(p => ((IxtelinNotificationWrapper)p.Notification).IxtelinNotification.ID == item.ID);
            if (notificationInCache != null)
            {
                ((IxtelinNotificationWrapper)notificationInCache.Notification).IxtelinNotification = item;
                if (notificationInCache is IxtelinNotificationViewModel)
                {
                    ((IxtelinNotificationViewModel)notificationInCache).Refresh();
                }
            }
        }

        private void ShowIxtelinNotification(IxtelinNotification item)
        {
            // The wrapper carries the message so the click and close callbacks can get back to it
            // from the INotification they receive.
            IxtelinNotificationWrapper notification = new IxtelinNotificationWrapper()
            {
                IxtelinNotification = item,
                IsShowCloseButton = false
            };

            // The view is selected by the full type name of IxtelinNotificationView. The returned
            // handle is cached so that removal and update events can later finish or refresh this
            // pop-up.
            IInteractionRequestAware appNotification = AppNotificationService.Show<IxtelinNotificationWrapper>(typeof(IxtelinNotificationView).FullName, notification,
                OnIxtelinNotificationClicked, OnIxtelinNotificationClosed);
            _ixtelinNotificationCache.Add(appNotification);
        }

        private void CloseIxtelinNotification(IxtelinNotification item)
        {
            // Matches by ID, so any message object with the same ID closes the pop-up. Only the
            // first match is taken, so a second pop-up with the same ID stays open.
            IInteractionRequestAware appNotification = _ixtelinNotificationCache.FirstOrDefault(p => ((IxtelinNotificationWrapper)p.Notification).IxtelinNotification.ID == item.ID);
            if (appNotification != null)
            {
                _ixtelinNotificationCache.Remove(appNotification);
                appNotification.FinishInteraction();
            }
        }

        /// <summary>
        /// The cast assumes the pop-up was created by ShowIxtelinNotification, which is the only
        /// place this callback is registered.
        /// </summary>
        private void OnIxtelinNotificationClicked(INotification notification)
        {
            IxtelinNotification ixtelinNotification = ((IxtelinNotificationWrapper)notification).IxtelinNotification;
            ShowIxtelinNotificationInIxtelinCenter(ixtelinNotification);
        }

        private void OnIxtelinNotificationClosed(INotification notification)
        {
            IxtelinNotificationWrapper notificationTmp = notification as IxtelinNotificationWrapper;
            // The entry stays cached (and in the center) until the service removes the message,
            // when CloseIxtelinNotification finishes it. Closing by clicking keeps the message so
            // it can be opened in the center. Any other close dismisses it on the service.
            if (!notificationTmp.IsCloseByClick)
            {
                DismissIxtelinNotification(notificationTmp.IxtelinNotification);
            }
        }

        /// <summary>
        /// Declared async void so it can be started from the synchronous click callback. Because
        /// nothing can await it, exceptions from the awaited call are caught and logged here.
        /// </summary>
        private async void ShowIxtelinNotificationInIxtelinCenter(IxtelinNotification item)
        {
            try
            {
                await _ixtelinNotificationService.ShowNotification(item);
            }
            catch (Exception ex)
            {
                LogService.Error("ShowNotification failed.\r\n{0}".FormatWith(ex), "ShowIxtelinNotificationInIxtelinCenter");
            }
        }

        /// <summary>
        /// Like the show method, this is async void and logs its own failures. The pop-up entry is
        /// not touched here; it is removed only when the service later reports the message as
        /// removed.
        /// </summary>
        private async void DismissIxtelinNotification(IxtelinNotification item)
        {
            try
            {
                await _ixtelinNotificationService.DismissNotification(item);
            }
            catch (Exception ex)
            {
                LogService.Error("DismissNotification failed.\r\n{0}".FormatWith(ex), "DismissIxtelinNotification");
            }
        }

        /// <summary>
        /// Handles for the tracked message pop-ups. Each entry is added on show and removed only by
        /// CloseIxtelinNotification.
        /// </summary>
        private List<IInteractionRequestAware> _ixtelinNotificationCache = new List<IInteractionRequestAware>();
        private IAccountService _accountService;
        private IIxtelinNotificationService _ixtelinNotificationService;
        #endregion

        #region ZSilverReward

        /// <summary>
        /// Reconciles reward pop-ups with the latest reward list. A snapshot of the current pop-ups
        /// starts as the removal set, and matched rewards are taken out of it. An unmatched reward
        /// is shown unless it was closed before, and whatever is left in the snapshot is finished.
        /// Example: with pop-ups for A and B and an event listing A and C, A is kept, C is shown
        /// and B is finished.
        /// </summary>
        private void OnDealsUserZSilverRewardEvent(List<ZSilverReward> rewards)
        {
            AppConfig config = AppConfig.Instance;
            List<MelraZo.Interfaces.Games.Models.Game> runningGames = _gamesService.GetCurrentRunningGames();
            Boolean isShowNotification = (runningGames == null || runningGames.Count == 0) && config.SystemNotificationSettings.Enabled && config.SystemNotificationSettings.ZSilverRelatedEnabled;

            // The copy lets entries be removed from the snapshot while the real list is being
            // iterated.
            List<IInteractionRequestAware> notificationsCache = _zSilverRewardNotifications.ToList();
            foreach (ZSilverReward reward in rewards)
            {
                // A reward with a zero or negative count gets no pop-up and matches nothing, so
                // any pop-up still showing an earlier version of it is finished below.
                if (reward.ZSilverCount > 0)
                {
                    Boolean exists = false;
                    //Check if exists in notificationsCacheWhichWillRemove
                    foreach (IInteractionRequestAware requestAware in _zSilverRewardNotifications)
                    {
                        ZSilverRewardAppNotification tmpNotification = requestAware.Notification as ZSilverRewardAppNotification;
                        // All three fields must match. If the count goes from 5 to 10 for the same
                        // ID, the old pop-up is finished and a new one is shown.
                        if (tmpNotification.ZSilverReward.ZSilverCount == reward.ZSilverCount && tmpNotification.ZSilverReward.ClaimUrl == reward.ClaimUrl && tmpNotification.ZSilverReward.ID == reward.ID)
                        {
                            notificationsCache.Remove(requestAware);
                            exists = true;
                            break;
                        }
                    }

                    if (!exists)
                    {
                        //Check if it is closed, should not render again
                        Boolean closed = false;
                        // Closed rewards are compared by field values rather than by reference, so
                        // an equal reward carried by a different object in a later event still
                        // counts as closed.
                        foreach (ZSilverReward tmp in _closedZSilverRewards)
                        {
                            if (reward.ZSilverCount == tmp.ZSilverCount && reward.ClaimUrl == tmp.ClaimUrl && reward.ID == tmp.ID)
                            {
                                closed = true;
                                break;
                            }
                        }
                        if (!closed)
                        {
                            ShowRewardAppNotification(reward);
                        }
                    }
                }
            }
            //Remove invalid notifications
            foreach (IInteractionRequestAware requesetAware in notificationsCache)
            {
                // Removing the entry before FinishInteraction is what lets the close handler tell
                // this case apart from a close by the user.
                _zSilverRewardNotifications.Remove(requesetAware);
                requesetAware.FinishInteraction();
            }
        }

        private void ShowRewardAppNotification(ZSilverReward reward)
        {
            ZSilverRewardAppNotification notification = new ZSilverRewardAppNotification()
            {
                ZSilverReward = reward,
                IsAutoClose = true
            };

            // The handle is stored so that later reward events can match this pop-up by its reward
            // fields and finish it.
            IInteractionRequestAware appNotification = AppNotificationService.Show<ZSilverRewardAppNotification>(typeof(ZSilverRewardNotificationView).FullName, notification, 
                OnZSilverRewardNotificationClicked, OnZSilverRewardNotificationClosed);
            _zSilverRewardNotifications.Add(appNotification);
        }

        /// <summary>
        /// Publishes the daily-login clicked event with no payload, then navigates to the claim
        /// page of the clicked reward.
        /// </summary>
        private void OnZSilverRewardNotificationClicked(AppNotification notification)
        {
            EventService.GetEvent<DealsDailyLoginAppNotificationClickedEvent>().Publish(null);

            ZSilverRewardAppNotification notificationTmp = notification as ZSilverRewardAppNotification;
            NavigateToZSilverRewardPage(notificationTmp.ZSilverReward);
        }

        /// <summary>
        /// Records a user-closed reward so the next reward event skips it. Contains uses the reward
        /// type's Equals, so repeated closes of the same object are stored once.
        /// </summary>
        private void OnZSilverRewardNotificationClosed(AppNotification notification)
        {
            IInteractionRequestAware interaction = _zSilverRewardNotifications.FirstOrDefault(p => p.Notification == notification);
            // When there is no entry, the pop-up was closed by the code above. Returning keeps it
            // out of the closed list so it can reappear later. Otherwise the entry stays (and in the
            // center) until the reward is no longer offered.
            if (interaction == null) return;

            ZSilverRewardAppNotification zSilverRewardNotification = notification as ZSilverRewardAppNotification;
            if (!_closedZSilverRewards.Contains(zSilverRewardNotification.ZSilverReward))
            {
                _closedZSilverRewards.Add(zSilverRewardNotification.ZSilverReward);
            }
        }

        /// <summary>
        /// For the system-level reward notification, only a close caused by a click publishes the
        /// system clicked event and navigates; any other close does nothing.
        /// </summary>
        private void OnZSilverRewardSystemNotificationClosed(SystemNotification notification)
        {
            ZSilverRewardSystemNotification notificationTmp = notification as ZSilverRewardSystemNotification;
            if (notification.IsCloseByClick)
            {
                EventService.GetEvent<DealsDailyLoginSystemNotificationClickedEvent>().Publish(null);
                NavigateToZSilverRewardPage(notificationTmp.ZSilverReward);
            }
        }

        /// <summary>
        /// Requests navigation with the claim URL and IsAddRegion set to true, then brings the main
        /// window forward. When the window is null or not yet loaded, the navigation still happens
        /// but the window is left as it is.
        /// </summary>
        private void NavigateToZSilverRewardPage(ZSilverReward reward)
        {
            if (reward == null) throw new ArgumentNullException("reward");

            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("Url", reward.ClaimUrl);
            parameters.Add("IsAddRegion", true);
            NavigationService.Navigate("Rewards", "Rewards_Achievements", "Deals_GeneralPage", parameters);

            Window mainWindow = Application.Current.MainWindow;
            if (mainWindow != null && mainWindow.IsLoaded)
            {
                if (!mainWindow.IsVisible)
                {
                    // The open trigger is set before Show so that it is already in place when the
                    // window becomes visible.
                    ShellData.SetOpenTrigger(mainWindow, ShellOpenTriggers.RewardsHomePageNotification);
                    mainWindow.Show();
                }

                if (mainWindow.WindowState == WindowState.Minimized)
                {
                    mainWindow.WindowState = WindowState.Normal;
                }
                mainWindow.Activate();
            }
        }

        /// <summary>
        /// Handles for the reward pop-ups currently shown. Each entry's Notification is a
        /// ZSilverRewardAppNotification.
        /// </summary>
        private List<IInteractionRequestAware> _zSilverRewardNotifications = new List<IInteractionRequestAware>();
        private IGamesService _gamesService;
        private IDealsService _dealsService;
        /// <summary>
        /// Rewards the user closed. Entries are only ever added, so the list grows for the lifetime
        /// of this instance.
        /// </summary>
        private List<ZSilverReward> _closedZSilverRewards = new List<ZSilverReward>();

        #endregion
    }
}
