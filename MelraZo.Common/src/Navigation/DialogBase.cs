/*
 * Base view model for dialog content shown through Prism interaction requests, built the same way
 * as AppNotificationBase. FinishInteraction and Notification call virtual change hooks with the
 * old and new values, but only when the value changes. Empty virtual PreInitialize, Initialize and
 * Release methods let subclasses add setup and teardown. The class also carries a settable
 * callback that takes a WPF Size.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Mvvm;
using MelraZo.Common.Common;
using System;
using System.Windows;
namespace MelraZo.Common.Navigation
{
    public class DialogBase : BindableBase, IDialog, IInteractionRequestAware, IRelease
    {
        #region Fields

        private Action _finishInteraction;
        private INotification _notification;
        private Action<System.Windows.Size> _setSizeAction;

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
                // Delegate equality decides whether this counts as a change, so reassigning an
                // equal delegate does not call the hook.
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
                if (_notification != value)
                {
                    var oldValue = _notification;
                    _notification = value;
                    this.OnNotificationChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// Stored exactly as given, with no change hook and no property notification. It stays null
        /// until something outside this class assigns it.
        /// </summary>
        public Action<System.Windows.Size> SetSizeAction
        {
            get
            {
                return _setSizeAction;
            }
            set
            {
                _setSizeAction = value;
            }
        }

        #endregion

        #region Publice Methods

        public virtual void PreInitialize()
        {
        }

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
