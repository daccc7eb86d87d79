/*
 * Drives the popup that shows how many Z silver a daily sign-in issued. The interaction request
 * host sets Notification and FinishInteraction, and Initialize must run after Notification is set
 * to copy the count from its content. CloseCommand calls FinishInteraction to close the popup.
 * While that call runs, IsDuringClose is true and the command reports that it cannot execute.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Mvvm;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Deals.Interfaces;
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;

namespace MelraZo.Modules.Deals.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DailySigninZSilverSystemNotificationViewModel : BindableBase, ISystemNotification, IInteractionRequestAware, IRelease
    {
        #region Fields ................................................................................

        /// <summary>
        /// Supplied by the interaction request host, and invoking it closes the popup. Close checks
        /// it for null before calling it.
        /// </summary>
        private Action _finishInteraction;
        private INotification _notification;
        /// <summary>
        /// The string must match the property name exactly, or bindings will miss the change
        /// notification.
        /// </summary>
        public const string ZSilverCountPropertyName = "ZSilverCount";
        private int _zSilverCount;

        public const string IsDuringClosePropertyName = "IsDuringClose";
        private bool _isDuringClose;

        private DelegateCommand _closeCommand;

        #endregion

        #region Constructor ................................................................................

        [ImportingConstructor]
        public DailySigninZSilverSystemNotificationViewModel()
        {

        }

        #endregion


        #region Properties ................................................................................

        public Action FinishInteraction
        {
            get { return _finishInteraction; }
            set { _finishInteraction = value; }
        }

        public INotification Notification
        {
            get { return _notification; }
            set { _notification = value; }
        }

        /// <summary>
        /// 발급한 Z실버 갯수 겟터 셋터.
        /// </summary>
        public int ZSilverCount
        {
            get { return _zSilverCount; }
            set
            {
                // Setting the same value again raises no notification. For example, assigning 3
                // twice raises PropertyChanged only once.
                if (_zSilverCount == value) return;

                _zSilverCount = value;
                OnPropertyChanged(ZSilverCountPropertyName);
            }
        }

        /// <summary>
        /// Read-only to bindings. Only SetIsDuringClose changes it, so the command state and the
        /// notification stay in step.
        /// </summary>
        public bool IsDuringClose
        {
            get { return _isDuringClose; }
        }

        #endregion

        #region Command ................................................................................

        public ICommand CloseCommand
        {
            get
            {
                // Created once, on first access. After that, CanClose is consulted on each
                // CanExecute query.
                if (_closeCommand == null)
                {
                    _closeCommand = new DelegateCommand(Close, CanClose);
                }

                return _closeCommand;
            }
        }

        /// <summary>
        /// 팝업 닫기.
        /// </summary>
        private void Close()
        {
            try
            {
                // The flag is raised before the callback so a second click cannot start another
                // close. The finally block lowers it even when the callback throws; the exception
                // is logged and not rethrown.
                SetIsDuringClose(true);

                if (_finishInteraction != null) { _finishInteraction(); }
            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());
            }
            finally
            {
                SetIsDuringClose(false);
            }
        }

        /// <summary>
        /// 종료 버튼의 활성화 여부.
        /// </summary>
        private bool CanClose()
        {
            return (false == _isDuringClose);
        }

        /// <summary>
        /// 종료중 설정.
        /// </summary>
        private void SetIsDuringClose(bool isDuring)
        {
            // The field is updated before CanExecuteChanged is raised, so the CanClose call that
            // follows reads the new value.
            _isDuringClose = isDuring;

            RaiseCloseCanExecuteChanged();

            OnPropertyChanged(IsDuringClosePropertyName);
        }

        /// <summary>
        /// CanExecute를 변경.
        /// </summary>
        private void RaiseCloseCanExecuteChanged()
        {
            // If the command has never been created, nothing is bound to it and there is nothing
            // to notify.
            if (_closeCommand != null) { _closeCommand.RaiseCanExecuteChanged(); }
        }

        #endregion

        #region Initialize ................................................................................

        /// <summary>
        /// 초기화.
        /// </summary>
        public void Initialize()
        {
            // With no notification, or with content of another type, the method logs and returns
            // early. ZSilverCount then keeps its earlier value, which starts at 0.
            if (_notification == null)
            {
                LogService.Error("Notification is null");
                return;
            }

            // The "as" cast yields null for any other content type, and the check below handles
            // that case.
            var content = _notification.Content as DailySigninZSilverSystemNotificationContent;
            if (content == null)
            {
                LogService.Error("Content is null");
                return;
            }

            ZSilverCount = content.ZSilverCount;
        }

        #endregion

        #region Release ................................................................................


        /// <summary>
        /// 리소스 정리.
        /// </summary>
        public void Release()
        {

        }

        #endregion
    }
}
