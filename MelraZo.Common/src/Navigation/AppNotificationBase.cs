/*
 * Base view model for notification content used with Prism interaction requests, which can assign
 * FinishInteraction and Notification on IInteractionRequestAware content. Each setter stores the
 * new value and passes the old and new values to a protected virtual hook, but only when the value
 * differs. Initialize and Release are empty virtual methods that subclasses can override.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Mvvm;
using MelraZo.Common.Common;
using System;
namespace MelraZo.Common.Navigation
{
    public class AppNotificationBase : BindableBase, IAppNotification, IInteractionRequestAware, IRelease
    {
        #region Fields

        private Action _finishInteraction;
        private INotification _notification;

        #endregion

        #region Properities

        public virtual Action FinishInteraction
        {
            get
            {
                return _finishInteraction;
            }
            set
            {
                // Delegates compare by value here, so reassigning an equal delegate skips
                // OnFinishInteractionChanged. Clearing the property to null still calls the hook,
                // with newValue null.
                if (_finishInteraction != value)
                {
                    var oldValue = _finishInteraction;
                    _finishInteraction = value;
                    this.OnFinishInteractionChanged(oldValue, value);
                }
            }
        }

        public virtual INotification Notification
        {
            get
            {
                return _notification;
            }
            set
            {
                // Interface references compare by identity, so the hook runs only when a different
                // notification object is assigned.
                if (_notification != value)
                {
                    var oldValue = _notification;
                    _notification = value;
                    this.OnNotificationChanged(oldValue, value);
                }
            }
        }

        #endregion

        #region Publice Methods

        public virtual void Initialize()
        {
        }

        #endregion

        #region IRelease

        public virtual void Release()
        {
        }

        #endregion

        #region Events

        protected virtual void OnFinishInteractionChanged(Action oldValue, Action newValue)
        {
        }

        protected virtual void OnNotificationChanged(INotification oldValue, INotification newValue)
        {
        }

        #endregion
    }
}
