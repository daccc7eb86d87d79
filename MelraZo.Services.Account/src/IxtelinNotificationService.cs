/*
 * Holds the notification list in memory, guarded by a lock on the list itself. Changes are
 * reported through EventService: an updated event when a notification is marked read, a removed
 * event for dismissed, cleared or expired ones, and an initialized event after the first refresh.
 * Dispose clears the list without any event. Every method does its work synchronously and returns
 * completed tasks. Events are published after the lock is released, so handlers may call back into
 * the service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Event;
using MelraZo.Interfaces.Account.Model;

namespace MelraZo.Services.Account
{
    /// <summary>
    /// Keeps the centre's notifications for the signed-in user and tells the shell about changes
    /// through the IxtelinNotification* events. The centre host delivers the notifications; its
    /// stand-in delivers none.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IIxtelinNotificationService))]
    public class IxtelinNotificationService : IIxtelinNotificationService
    {
        private readonly List<IxtelinNotification> _notifications = new List<IxtelinNotification>();
        private bool _isInitialized;

        public bool IsInitialized
        {
            get { return _isInitialized; }
        }

        public async Task InitializeAsync()
        {
            // The flag is set before the event so subscribers see IsInitialized as true. Calling
            // InitializeAsync again refreshes and publishes again.
            await RefreshAsync();
            _isInitialized = true;
            EventService.GetEvent<IxtelinNotificationServiceInitializedEvent>().Publish(null);
        }

        public List<IxtelinNotification> GetNotifications()
        {
            lock (_notifications)
            {
                // Callers get a new list they can enumerate without the lock, but the
                // notifications in it are the same objects the service holds and changes.
                return new List<IxtelinNotification>(_notifications);
            }
        }

        /// <summary>
        /// Opening a notification marks it read.
        /// </summary>
        public Task ShowNotification(IxtelinNotification ixtelinNotification)
        {
            IxtelinNotification item;
            lock (_notifications)
            {
                // Matched by ID, not by reference. When IDs are duplicated, only the first match
                // is marked.
                item = _notifications.FirstOrDefault(n => n.ID == ixtelinNotification.ID);
            }
            // An already-read notification publishes nothing, so opening one twice raises only one
            // event.
            if (item != null && item.Status != IxtelinNotificationStatuses.Read)
            {
                item.Status = IxtelinNotificationStatuses.Read;
                EventService.GetEvent<IxtelinNotificationUpdatedEvent>().Publish(item);
            }
            return Task.FromResult<object>(null);
        }

        public Task DismissNotification(IxtelinNotification ixtelinNotification)
        {
            List<IxtelinNotification> removed;
            lock (_notifications)
            {
                // Every entry with that ID is removed, duplicates included. Their status is set to
                // Dismissed after removal, and the event carries all of them.
                removed = _notifications.Where(n => n.ID == ixtelinNotification.ID).ToList();
                _notifications.RemoveAll(n => n.ID == ixtelinNotification.ID);
            }
            // An unknown ID changes nothing and publishes nothing.
            if (removed.Count > 0)
            {
                removed.ForEach(n => n.Status = IxtelinNotificationStatuses.Dismissed);
                EventService.GetEvent<IxtelinNotificationRemovedEvent>().Publish(removed);
            }
            return Task.FromResult<object>(null);
        }

        public void Clear()
        {
            List<IxtelinNotification> removed;
            lock (_notifications)
            {
                // Unlike dismissal, clearing leaves the statuses as they were.
                removed = new List<IxtelinNotification>(_notifications);
                _notifications.Clear();
            }
            if (removed.Count > 0)
            {
                EventService.GetEvent<IxtelinNotificationRemovedEvent>().Publish(removed);
            }
        }

        /// <summary>
        /// Drops expired notifications; the rest stay as they are.
        /// </summary>
        public Task RefreshAsync()
        {
            List<IxtelinNotification> expired;
            lock (_notifications)
            {
                // Only entries already marked Expired are dropped; nothing here changes a status.
                expired = _notifications.Where(n => n.Status == IxtelinNotificationStatuses.Expired).ToList();
                _notifications.RemoveAll(n => n.Status == IxtelinNotificationStatuses.Expired);
            }
            if (expired.Count > 0)
            {
                EventService.GetEvent<IxtelinNotificationRemovedEvent>().Publish(expired);
            }
            // GetNotifications takes the lock again, so the logged count is read after the
            // removal.
            LogService.Info(string.Format("Notifications refreshed: {0}", GetNotifications().Count));
            return Task.FromResult<object>(null);
        }

        public void Dispose()
        {
            // Empties the list without publishing a removed event.
            lock (_notifications)
            {
                _notifications.Clear();
            }
        }
    }
}
