/*
 * Backs a dialog that asks for a user name on a game platform. When the dialog's Notification is a
 * PlatformLoginNotification, it supplies the platform and receives the trimmed name as UserID when
 * OK succeeds; Cancel finishes the interaction without writing it. Each command has a busy flag,
 * set for the length of its handler, that drives both CanExecute and a property change. A blank
 * name keeps the dialog open and shows the empty-name tip until a non-blank name is typed.
 */
using Microsoft.Practices.Prism.Commands;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Deals.Modes;
using System;
using System.Windows.Input;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System.ComponentModel.Composition;
namespace MelraZo.Modules.Deals.ViewModels
{
    /// <summary>
    /// The MEF NonShared policy gives each import its own instance, so the typed name and the flags
    /// do not carry over between dialogs.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class StandardPlatformLoginViewModel : DialogBase
    {
        public const string PlatformPropertyName = "Platform";

        public GamePlatforms Platform
        {
            get
            {
                // Falls back to GamePlatforms.Standard when there is no notification or it is
                // another Notification type, so bindings always get a value.
                if (Notification is PlatformLoginNotification)
                {
                    return (Notification as PlatformLoginNotification).Platform;
                }
                return GamePlatforms.Standard;
            }
        }

        public const string UserNamePropertyName = "UserName";

        private string _userName;

        public string UserName
        {
            get
            {
                return this._userName;
            }
            set
            {
                // Equal values return early, so no change notification fires and the tip stays as
                // it is.
                if (_userName == value)
                {
                    return;
                }

                this._userName = value;
                this.OnPropertyChanged("UserName");

                // Only a non-blank value clears the tip. Clearing the text does not show the tip
                // again; only OK does that.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    IsShowUsernameEmptyTip = false;
                }
            }
        }

        public const string IsShowUsernameEmptyTipPropertyName = "IsShowUsernameEmptyTip";

        private bool _isShowUsernameEmptyTip = false;
        /// <summary>
        /// 是否显示用户名为空的警报。
        /// </summary>
        public bool IsShowUsernameEmptyTip
        {
            get
            {
                return this._isShowUsernameEmptyTip;
            }
            set
            {
                if (_isShowUsernameEmptyTip == value)
                {
                    return;
                }

                this._isShowUsernameEmptyTip = value;
                OnPropertyChanged(IsShowUsernameEmptyTipPropertyName);
            }
        }

        public const string IsDuringOKPropertyName = "IsDuringOK";

        private bool _isDuringOK = false;

        public bool IsDuringOK
        {
            get
            {
                return _isDuringOK;
            }
        }

        /// <summary>
        /// OKのコマンド。
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                // Created lazily on first access. Until a binding asks for it,
                // RaiseOKCanExecuteChanged has nothing to notify, hence its null check.
                if (_okCommand == null)
                {
                    _okCommand = new DelegateCommand(OK, CanOK);
                }

                return _okCommand;
            }
        }

        private DelegateCommand _okCommand;

        /// <summary>
        /// OKコマンドの処理。
        /// </summary>
        private void OK()
        {
            try
            {
                // Setting the flag first disables the command through CanOK. The finally block
                // resets the flag on every exit path, including the early return for a blank name.
                SetIsDuringOK(true);

                // Whitespace-only input counts as blank; for example, three spaces shows the tip
                // and the dialog stays open.
                if (string.IsNullOrWhiteSpace(this._userName) == true)
                {
                    IsShowUsernameEmptyTip = true;

                    return;
                }

                PlatformLoginNotification notification = Notification as PlatformLoginNotification;
                if (notification != null)
                {
                    // Trim strips only outer spaces, so "  abc  " becomes "abc". With a
                    // notification of another type nothing is written, but the interaction still
                    // finishes.
                    notification.UserID = this._userName.Trim();
                }

                // 関係を終了する。
                this.FinishInteraction();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
            finally
            {
                SetIsDuringOK(false);
            }
        }

        /// <summary>
        /// OKコマンドが実行可能かどうかを調べる。
        /// </summary>
        /// <returns>実行可能であればtrue。</returns>
        private bool CanOK()
        {
            return (_isDuringOK == false);
        }

        /// <summary>
        /// The only writer of _isDuringOK. It notifies both the command, which then rereads CanOK,
        /// and any bindings on IsDuringOK.
        /// </summary>
        private void SetIsDuringOK(bool isDuring)
        {
            _isDuringOK = isDuring;
            RaiseOKCanExecuteChanged();
            OnPropertyChanged(IsDuringOKPropertyName);
        }

        /// <summary>
        /// OKコマンドの実行可能性が変わったことをレイズする。
        /// </summary>
        private void RaiseOKCanExecuteChanged()
        {
            if (_okCommand != null)
            {
                _okCommand.RaiseCanExecuteChanged();
            }
        }

        public const string IsDuringCancelPropertyName = "IsDuringCancel";

        private bool _isDuringCancel = false;

        public bool IsDuringCancel
        {
            get
            {
                return _isDuringCancel;
            }
        }

        /// <summary>
        /// キャンセルのコマンド。
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new DelegateCommand(Cancel, CanCancel);
                }

                return _cancelCommand;
            }
        }

        private DelegateCommand _cancelCommand;

        /// <summary>
        /// キャンセルコマンドの処理。
        /// </summary>
        private void Cancel()
        {
            try
            {
                // Cancel leaves UserID untouched, so the requester sees whatever value the
                // notification already held.
                SetIsDuringCancel(true);

                // 関係を終了する。
                this.FinishInteraction();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
            finally
            {
                SetIsDuringCancel(false);
            }
        }

        /// <summary>
        /// キャンセルコマンドが実行可能かどうかを調べる。
        /// </summary>
        /// <returns>実行可能であればtrue。</returns>
        private bool CanCancel()
        {
            return (_isDuringCancel == false);
        }

        /// <summary>
        /// Mirrors SetIsDuringOK for the cancel flag and the cancel command.
        /// </summary>
        private void SetIsDuringCancel(bool isDuring)
        {
            _isDuringCancel = isDuring;
            RaiseCancelCanExecuteChanged();
            OnPropertyChanged(IsDuringCancelPropertyName);
        }

        /// <summary>
        /// キャンセルコマンドの実行可能性が変わったことをレイズする。
        /// </summary>
        private void RaiseCancelCanExecuteChanged()
        {
            if (_cancelCommand != null)
            {
                _cancelCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
