/*
 * Backs the dialog that activates a paid license from a key typed as four five-character groups.
 * Each Key setter and the IsActiving setter re-evaluate ActiveCommand, whose can-execute check
 * joins the groups with dashes through GetKeys and accepts only a full pattern match. Running the
 * command sends the joined key to the activation service. Success closes the dialog through
 * FinishInteraction. Failure asks the service for its activation info and stores its error in
 * ActiveError, which drives seven boolean flags the view can bind to.
 */
namespace MelraZo.Modules.Gamecaster.ViewModels
{
    using MelraZo.Common.Logging;
    using MelraZo.Interfaces.Account;
    using MelraZo.Interfaces.Account.Model;
    using Microsoft.Practices.Prism.Commands;
    using System;
    using System.ComponentModel.Composition;
    using System.Text;
    using System.Text.RegularExpressions;
    using MelraZo.Common.Navigation;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BuyProViewModel : DialogBase
    {
        #region Field

        /// <summary>
        /// Optional callback that Release runs before the base cleanup; only code in this assembly
        /// can set it.
        /// </summary>
        public Action CleanAction { get; internal set; }

        /// <summary>
        /// True while an activation request is in flight; it disables ActiveCommand so the key
        /// cannot be sent twice.
        /// </summary>
        private bool isActiving;

        private IActivationService _activationService;

        private string key1;

        private string key2;

        private string key3;

        private string key4;

        /// <summary>
        /// Reset to ActivationErrors.None at the start of each activation attempt, and set from the
        /// service's activation info after a failed one.
        /// </summary>
        private ActivationErrors activeError;

        #endregion

        #region Cons

        [ImportingConstructor]
        public BuyProViewModel(IActivationService activationService)
        {
            _activationService = activationService;
        }

        #endregion

        #region Propertys

        public override void Release()
        {
            if (CleanAction != null)
            {
                CleanAction();
            }
            base.Release();
        }

        public bool IsActiving
        {
            get
            {
                return isActiving;
            }

            // Each change re-queries ActiveCommand's can-execute, which is false while this is
            // true.
            set
            {
                isActiving = value;
                OnPropertyChanged(() => IsActiving);
                ActiveCommand.RaiseCanExecuteChanged();
            }
        }

        public string Key1
        {
            get
            {
                return this.key1;
            }

            // Any edit to a group re-evaluates ActiveCommand, so the command enables only once all
            // four groups form a valid key.
            set
            {
                this.key1 = value;
                this.OnPropertyChanged(() => this.Key1);
                this.ActiveCommand.RaiseCanExecuteChanged();
            }
        }

        public string Key2
        {
            get
            {
                return this.key2;
            }

            set
            {
                this.key2 = value;
                this.OnPropertyChanged(() => this.Key2);
                this.ActiveCommand.RaiseCanExecuteChanged();
            }
        }

        public string Key3
        {
            get
            {
                return this.key3;
            }

            set
            {
                this.key3 = value;
                this.OnPropertyChanged(() => this.Key3);
                this.ActiveCommand.RaiseCanExecuteChanged();
            }
        }

        public string Key4
        {
            get
            {
                return this.key4;
            }

            set
            {
                this.key4 = value;
                this.OnPropertyChanged(() => this.Key4);
                this.ActiveCommand.RaiseCanExecuteChanged();
            }
        }

        public ActivationErrors ActiveError
        {
            get
            {
                return this.activeError;
            }

            // Notifications go out only on an actual change, and only for the seven derived
            // Has...Error flags. At most one flag is true, since each compares ActiveError to a
            // different value.
            set
            {
                if (value != this.activeError)
                {
                    this.activeError = value;
                    this.OnPropertyChanged(() => this.HasHttpError);
                    this.OnPropertyChanged(() => this.HasWrongKeyError);
                    this.OnPropertyChanged(() => this.HasSystemError);
                    this.OnPropertyChanged(() => this.HasUsedKeyError);
                    this.OnPropertyChanged(() => this.HasLifeTimeKeyError);
                    this.OnPropertyChanged(() => this.HasBeyondTimeError);
                    this.OnPropertyChanged(() => this.HasBeyondTimeMonthError);
                }
            }
        }

        public bool HasHttpError
        {
            get
            {
                return this.ActiveError == ActivationErrors.HttpError;
            }
        }

        public bool HasWrongKeyError
        {
            get
            {
                return this.ActiveError == ActivationErrors.WrongKey;
            }
        }

        public bool HasSystemError
        {
            get
            {
                return this.ActiveError == ActivationErrors.SystemException;
            }
        }

        public bool HasUsedKeyError
        {
            get
            {
                return this.ActiveError == ActivationErrors.KeyUsed;
            }
        }

        public bool HasLifeTimeKeyError
        {
            get
            {
                return this.ActiveError == ActivationErrors.LifeTimeKeyExpired;
            }
        }

        public bool HasBeyondTimeError
        {
            get
            {
                return this.ActiveError == ActivationErrors.Beyond365DaysAfter;
            }
        }

        public bool HasBeyondTimeMonthError
        {
            get
            {
                return this.ActiveError == ActivationErrors.Beyond31DaysAfter;
            }
        }

        #endregion

        #region Command

        private DelegateCommand _activeCommand;

        public DelegateCommand ActiveCommand
        {
            get
            {
                return this._activeCommand ?? (this._activeCommand = new DelegateCommand(async () =>
                {
                    // Clears the previous error and locks the command before the request. If
                    // GetKeys yields an empty string, nothing is sent and only the lock is
                    // released below.
                    this.ActiveError = ActivationErrors.None;
                    this.IsActiving = true;
                    var key = GetKeys();
                    if (!string.IsNullOrEmpty(key))
                    {
                        // Awaits the activation service with the dashed key. True closes the
                        // dialog, while false fetches the error details through SetError.
                        var result = await _activationService.Active(key);
                        IsActiving = false;
                        if (result)
                        {
                            this.FinishInteraction();
                        }
                        else
                        {
                            SetError();
                        }
                    }
                    // Releases the lock on every path, including when the key failed validation.
                    IsActiving = false;
                }, () =>
                {
                    // Enabled only when no activation is running and the four groups form a valid
                    // key.
                    return !IsActiving && !string.IsNullOrEmpty(GetKeys());
                }));
            }
        }

        /// <summary>
        /// Joins the four groups with dashes and returns the result only if it is exactly four runs
        /// of five ASCII letters or digits; otherwise it returns an empty string. Example: ABCDE,
        /// FGHIJ, KLMNO and PQRST give ABCDE-FGHIJ-KLMNO-PQRST. A four-character group, a null
        /// group (appended as nothing) or a non-alphanumeric character yields an empty string.
        /// </summary>
        private string GetKeys()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Key1);
            sb.Append("-");
            sb.Append(Key2);
            sb.Append("-");
            sb.Append(Key3);
            sb.Append("-");
            sb.Append(Key4);
            var key = sb.ToString();
            string Exp = @"^[A-Za-z0-9]{5}-[A-Za-z0-9]{5}-[A-Za-z0-9]{5}-[A-Za-z0-9]{5}$";
            if (Regex.IsMatch(key, Exp))
            {
                return key;
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads the activation info from the service and publishes its Error, which flips the
        /// matching Has...Error flag, then refreshes the command state. It is async void, so
        /// ActiveCommand does not wait for it.
        /// </summary>
        private async void SetError()
        {
            var result = await _activationService.GetActivationInfoAsync();
            this.ActiveError = result.Error;
            ActiveCommand.RaiseCanExecuteChanged();
        }

        #endregion
    }
}
