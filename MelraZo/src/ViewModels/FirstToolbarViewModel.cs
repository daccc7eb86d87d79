/*
 * Backs a toolbar with a network-status flag and three commands: one that only toggles its own
 * busy flag, one that calls DialogService.ShowSettings, and one that starts an external process
 * for beta feedback. Each command follows the same pattern. It is a lazily created DelegateCommand
 * whose can-execute test is the negation of a private busy flag. Its action sets that flag, does
 * its work in a try block, logs any exception and clears the flag in finally. Each flag change
 * re-raises CanExecuteChanged and PropertyChanged so bound controls follow it. The constructor
 * runs Initialize, which reads the network state and subscribes to NetworkStatusChangedEvent;
 * Release undoes the subscription.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using MelraZo.Common;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Account;
using MelraZo.Toolkit.Interactivity;
using MelraZo.Common.Events;
using MelraZo.Common.Common;
using System;
using System.Windows.Input;
using System.ComponentModel.Composition;
using System.Diagnostics;

namespace MelraZo.ViewModels
{
    /// <summary>
    /// NonShared makes MEF build a separate instance for each import, so every toolbar holds its
    /// own busy flags and its own event subscription.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FirstToolbarViewModel : BindableBase
    {
        /// <summary>
        /// Supplied once by the importing constructor and read again on every network event.
        /// </summary>
        private IIxtelinCenterService _ixtelinCenterService;

        #region IsNetworkUp
        /// <summary>
        /// The <see cref="IsNetworkUp" /> property's name.
        /// </summary>
        public const string IsNetworkUpPropertyName = "IsNetworkUp";

        private bool _isNetworkUp = false;

        /// <summary>
        /// Sets and gets the IsNetworkUp property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsNetworkUp
        {
            get
            {
                return _isNetworkUp;
            }

            set
            {
                // Repeated network events that carry the current state raise no PropertyChanged.
                if (_isNetworkUp == value)
                {
                    return;
                }

                _isNetworkUp = value;
                OnPropertyChanged(IsNetworkUpPropertyName);
            }
        }
        #endregion IsNetworkUp

        #region ShowTip
        /// <summary>
        /// The <see cref="IsDuringShowTip" /> property's name.
        /// </summary>
        public const string IsDuringShowTipPropertyName = "IsDuringShowTip";

        /// <summary>
        /// Written only through SetIsDuringShowTip; the property has no public setter.
        /// </summary>
        private bool _isDuringShowTip = false;

        /// <summary>
        /// Gets the IsDuringShowTip property.
        /// </summary>
        public bool IsDuringShowTip
        {
            get
            {
                return _isDuringShowTip;
            }
        }

        private DelegateCommand _showTipCommand = null;

        /// <summary>
        /// Gets the ShowTipCommand property.
        /// </summary>
        public ICommand ShowTipCommand
        {
            get
            {
                // Created on first read; the Raise helper checks for null because the busy flag
                // can change before any binding has read this property.
                if (_showTipCommand == null)
                {
                    _showTipCommand = new DelegateCommand(ShowTip, CanShowTip);
                }
                return _showTipCommand;
            }
        }

        private void ShowTip()
        {
            try
            {
                // The action is synchronous, so the flag is true only for the length of this call;
                // finally clears it whether or not the body throws.
                SetIsDuringShowTip(true);
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString(), "ShowTip");
            }
            finally
            {
                SetIsDuringShowTip(false);
            }
        }

        /// <summary>
        /// Refuses execution while ShowTip is still inside its try block.
        /// </summary>
        private bool CanShowTip()
        {
            return !_isDuringShowTip;
        }

        private void SetIsDuringShowTip(bool isDuring)
        {
            // Field first, then CanExecuteChanged so CanShowTip already reads the new value, then
            // PropertyChanged for bindings on IsDuringShowTip.
            _isDuringShowTip = isDuring;
            RaiseShowTipCanExecuteChanged();

            OnPropertyChanged(IsDuringShowTipPropertyName);
        }

        /// <summary>
        /// Until the command exists nothing can be bound to it, so there is nothing to notify.
        /// </summary>
        private void RaiseShowTipCanExecuteChanged()
        {
            if (_showTipCommand != null)
            {
                _showTipCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion ShowTip

        #region ShowSettings
        /// <summary>
        /// The <see cref="IsDuringShowSettings" /> property's name.
        /// </summary>
        public const string IsDuringShowSettingsPropertyName = "IsDuringShowSettings";

        private bool _isDuringShowSettings = false;

        /// <summary>
        /// Gets the IsDuringShowSettings property.
        /// </summary>
        public bool IsDuringShowSettings
        {
            get
            {
                return _isDuringShowSettings;
            }
        }

        private DelegateCommand _showSettingsCommand = null;

        /// <summary>
        /// Gets the ShowSettingsCommand property.
        /// </summary>
        public ICommand ShowSettingsCommand
        {
            get
            {
                if (_showSettingsCommand == null)
                {
                    _showSettingsCommand = new DelegateCommand(ShowSettings, CanShowSettings);
                }
                return _showSettingsCommand;
            }
        }

        private void ShowSettings()
        {
            try
            {
                SetIsDuringShowSettings(true);

                // The command stays disabled until this call returns, so a second invocation
                // during it is refused by CanShowSettings.
                DialogService.ShowSettings(null);
            }
            catch (Exception ex)
            {
                // The exception is logged under the command name and not rethrown, so it never
                // reaches the command's invoker.
                LogService.Error(ex.ToString(), "ShowSettings");
            }
            finally
            {
                SetIsDuringShowSettings(false);
            }
        }

        private bool CanShowSettings()
        {
            return !_isDuringShowSettings;
        }

        private void SetIsDuringShowSettings(bool isDuring)
        {
            // Same order as SetIsDuringShowTip: field, can-execute notification, property
            // notification.
            _isDuringShowSettings = isDuring;
            RaiseShowSettingsCanExecuteChanged();

            OnPropertyChanged(IsDuringShowSettingsPropertyName);
        }

        private void RaiseShowSettingsCanExecuteChanged()
        {
            if (_showSettingsCommand != null)
            {
                _showSettingsCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion ShowSettings

        #region 反馈beta问题
        /// <summary>
        /// The <see cref="IsDuringShowFeedbackOnBeta" /> property's name.
        /// </summary>
        public const string IsDuringShowFeedbackOnBetaPropertyName = "IsDuringShowFeedbackOnBeta";

        /// <summary>
        /// Busy flag for the beta feedback command.
        /// </summary>
        private bool _isDuringShowFeedbackOnBeta = false;

        /// <summary>
        /// Gets the IsDuringShowFeedbackOnBeta property.
        /// </summary>
        public bool IsDuringShowFeedbackOnBeta
        {
            get
            {
                return _isDuringShowFeedbackOnBeta;
            }
        }

        private DelegateCommand _showFeedbackOnBetaCommand = null;

        /// <summary>
        /// Gets the ShowFeedbackOnBetaCommand property.
        /// </summary>
        public ICommand ShowFeedbackOnBetaCommand
        {
            get
            {
                if (_showFeedbackOnBetaCommand == null)
                {
                    _showFeedbackOnBetaCommand = new DelegateCommand(ShowFeedbackOnBeta, CanShowFeedbackOnBeta);
                }
                return _showFeedbackOnBetaCommand;
            }
        }

        private void ShowFeedbackOnBeta()
        {
            try
            {
                SetIsDuringShowFeedbackOnBeta(true);

                // Any failure to start the process is caught below and only logged.
                Process.Start("http://feedback.example/betafeedback");
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString(), "ShowFeedbackOnBeta");
            }
            finally
            {
                // Process.Start does not wait for the started process, so the command re-enables
                // right after the launch.
                SetIsDuringShowFeedbackOnBeta(false);
            }
        }

        private bool CanShowFeedbackOnBeta()
        {
            return !_isDuringShowFeedbackOnBeta;
        }

        private void SetIsDuringShowFeedbackOnBeta(bool isDuring)
        {
            _isDuringShowFeedbackOnBeta = isDuring;
            RaiseShowFeedbackOnBetaCanExecuteChanged();

            OnPropertyChanged(IsDuringShowFeedbackOnBetaPropertyName);
        }

        private void RaiseShowFeedbackOnBetaCanExecuteChanged()
        {
            if (_showFeedbackOnBetaCommand != null)
            {
                _showFeedbackOnBetaCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion 反馈beta问题

        #region .Ctor
        /// <summary>
        /// MEF supplies the service while composing this part; Initialize runs here, so the
        /// instance is subscribed as soon as it is built.
        /// </summary>
        [ImportingConstructor]
        public FirstToolbarViewModel(IIxtelinCenterService ixtelinCenterService)
        {
            _ixtelinCenterService = ixtelinCenterService;

            Initialize();
        }
        #endregion .Ctor

        #region Public Methods
        public void Initialize()
        {
            // Seeded from the service before subscribing, so the flag is correct even if no event
            // ever arrives.
            IsNetworkUp = _ixtelinCenterService.IsNetworkUp;
            // UIThread delivery runs the handler on the UI thread, where bindings expect
            // PropertyChanged.
            EventService.GetEvent<NetworkStatusChangedEvent>().Subscribe(OnNetworkStatusChangedEvent, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.UIThread);
        }

        /// <summary>
        /// The owner must call this when done, or the event aggregator keeps delivering to this
        /// instance.
        /// </summary>
        public void Release()
        {
            EventService.GetEvent<NetworkStatusChangedEvent>().Unsubscribe(OnNetworkStatusChangedEvent);
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// The payload is ignored; the handler re-reads the service so the flag always mirrors the
        /// service's current value.
        /// </summary>
        private void OnNetworkStatusChangedEvent(bool value)
        {
            IsNetworkUp = _ixtelinCenterService.IsNetworkUp;
        }
        #endregion Private Methods
    }
}
