/*
 * Backs a dialog that edits the image path stored in CommonConfig.BRBImagePath.
 * OnNotificationChanged loads the configuration, the current path and a default path from an
 * EditPathNotification. Browse replaces Path with a chosen image file, and Reset returns it to the
 * default, being enabled only when the two differ. Save copies the file into the user's
 * configuration directory, writes the result back to the configuration and closes. Cancel closes
 * without touching the configuration, and the virtual hooks let a subclass edit a different image
 * with the same commands.
 */
namespace MelraZo.Modules.Gamecaster.ViewModels
{
    using MelraZo.Common.Navigation;
    using MelraZo.Modules.Gamecaster.INotifications;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using Ixtelin.GameCaster.Common.Configs;
    using Ixtelin.Toolkit.Language;
    using System;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Windows;

    using ComposableExport = System.ComponentModel.Composition.ExportAttribute;
    using ComposableImportingConstructor = System.ComponentModel.Composition.ImportingConstructorAttribute;
    using ComposablePartBase = System.ComponentModel.Composition.PartCreationPolicyAttribute;
    using ComposablePartCreationPolicy = System.ComponentModel.Composition.CreationPolicy;
    using Microsoft.Win32;

    using MelraZo.Common.Common;
    using MelraZo.Common.Logging;
    using MelraZo.Toolkit.Interactivity;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EditBRBViewModel : DialogBase
    {
        /// <summary>
        /// Path that ResetCommand restores; protected so a subclass can set it when loading its own
        /// notification.
        /// </summary>
        protected string _defaultPath;
        #region CommonConfig

        /// <summary>
        /// The <see cref="CommonConfig" /> property's name.
        /// </summary>
        public const string CommonConfigPropertyName = "CommonConfig";

        /// <summary>
        /// Configuration object taken from the notification; only ExecuteSaveCommand writes to it.
        /// </summary>
        private CommonConfig _CommonConfig;

        /// <summary>
        /// Sets and gets the CommonConfig property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public CommonConfig CommonConfig
        {
            get
            {
                return _CommonConfig;
            }

            set
            {
                if (_CommonConfig == value)
                {
                    return;
                }

                _CommonConfig = value;
                OnPropertyChanged(CommonConfigPropertyName);
            }
        }

        #endregion CommonConfig

        #region Path

        /// <summary>
        /// The <see cref="Path" /> property's name.
        /// </summary>
        public const string PathPropertyName = "Path";

        /// <summary>
        /// Image path being edited; it stays local to the dialog until Save stores it in
        /// CommonConfig.
        /// </summary>
        private string _path;

        /// <summary>
        /// Sets and gets the Path property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Path
        {
            get
            {
                return _path;
            }

            set
            {
                if (_path == value)
                {
                    return;
                }

                _path = value;
                OnPropertyChanged(PathPropertyName);
            }
        }

        #endregion Path

        /// <summary>
        /// Runs when a notification arrives: loads the configuration, starts Path at the configured
        /// image and records the default. It then refreshes ResetCommand because both sides of its
        /// comparison have changed.
        /// </summary>
        protected override void OnNotificationChanged(INotification oldValue, INotification newValue)
        {
            var notification = newValue as EditPathNotification;
            CommonConfig = notification.CommonConfig;
            Path = CommonConfig.BRBImagePath;
            _defaultPath = notification.DefaultPath;
            ResetCommand.RaiseCanExecuteChanged();
        }

        #region Action

        #region ResetCommand

        private DelegateCommand _ResetCommand;

        /// <summary>
        /// Gets the ResetCommand.
        /// </summary>
        public DelegateCommand ResetCommand
        {
            get
            {
                return _ResetCommand ?? (_ResetCommand = new DelegateCommand(ExecuteResetCommand, CanExecuteResetCommand));
            }
        }

        private void ExecuteResetCommand()
        {
            Path = _defaultPath;
            ResetCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Enabled only when Path differs from the default. For example, a default of a.png and a
        /// Path of b.png enables Reset; after Reset both match, so it disables.
        /// </summary>
        private bool CanExecuteResetCommand()
        {
            return Path != _defaultPath;
        }

        #endregion

        #region SaveCommand

        private DelegateCommand _saveCommand;

        /// <summary>
        /// Gets the SaveCommand.
        /// </summary>
        public DelegateCommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new DelegateCommand(ExecuteSaveCommand));
            }
        }

        /// <summary>
        /// Copies the selected image to BRB.png in the current user's configuration directory and
        /// switches Path to that copy. Any exception from the copy is swallowed, and Path then
        /// keeps the selected file. Either way, Path is stored in BRBImagePath and the dialog
        /// closes.
        /// </summary>
        protected virtual void ExecuteSaveCommand()
        {
            var destPath = System.IO.Path.Combine(CommonPaths.CurrentUserConfigDirectory, "BRB.png");
            try
            {
                File.Copy(Path, destPath);
                Path = destPath;
            }
            catch (Exception)
            {
            }
            CommonConfig.BRBImagePath = Path;
            FinishInteraction();
        }

        #endregion

        #region CancelCommand

        private DelegateCommand _cancelCommand;

        /// <summary>
        /// Gets the CancelCommand.
        /// </summary>
        public DelegateCommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new DelegateCommand(ExecuteCancelCommand));
            }
        }

        /// <summary>
        /// Closes the dialog without writing Path back, so the configuration keeps its previous
        /// image path.
        /// </summary>
        private void ExecuteCancelCommand()
        {
            FinishInteraction();
        }

        #endregion

        #region BrowseImageCommand

        private DelegateCommand browseImageCommand;

        /// <summary>
        /// Gets the BrowseImageCommand.
        /// </summary>
        public DelegateCommand BrowseImageCommand
        {
            get
            {
                return this.browseImageCommand ?? (this.browseImageCommand = new DelegateCommand(this.ExecuteBrowseImageCommand));
            }
        }

        /// <summary>
        /// Uses the WPF OpenFileDialog, whose ShowDialog returns a nullable bool; null or false
        /// means the user cancelled, and Path is kept. A chosen file becomes Path, and Reset is
        /// refreshed since Path may now differ from the default.
        /// </summary>
        protected void ExecuteBrowseImageCommand()
        {
            try
            {
                var dialog = new OpenFileDialog();
                dialog.CheckFileExists = true;
                dialog.Filter = string.Format("{0}(*.png,*.bmp,*.jpg,*jpeg)|*png;*.bmp;*.jpg;*jpeg;", LanguageService.GetText("Games_ImageFile"));
                var result = dialog.ShowDialog();
                if (!result.HasValue || result.Value == false)
                {
                    return;
                }
                this.Path = dialog.FileName;
                ResetCommand.RaiseCanExecuteChanged();
            }
            catch (Exception)
            {
                // Any failure to show the dialog is reported with a localized message.
                MelraZoMessageBox.Show(LanguageService.GetText("OpenFileFailed"));
            }
        }
        #endregion

        #endregion Action
    }
}
