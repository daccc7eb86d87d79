/*
 * Backs the capture settings page and lets the user choose the folder where captures are saved.
 * The single command opens a folder picker, preferring the Windows API Code Pack dialog where the
 * platform supports it and falling back to the Windows Forms folder browser. It then writes the
 * chosen path into the Gamecaster configuration held by the injected service module.
 */
namespace MelraZo.Modules.Gamecaster.ViewModels
{
    using MelraZo.Common.Navigation;
    using MelraZo.Services.Gamecaster;
    using MelraZo.Toolkit.Interactivity;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.WindowsAPICodePack.Dialogs;
    using Ixtelin.Toolkit.Language;
    using System;
    using System.Windows.Forms;

    using ComposableExport = System.ComponentModel.Composition.ExportAttribute;
    using ComposableImportingConstructor = System.ComponentModel.Composition.ImportingConstructorAttribute;
    using ComposablePartBase = System.ComponentModel.Composition.PartCreationPolicyAttribute;
    using ComposablePartCreationPolicy = System.ComponentModel.Composition.CreationPolicy;

    [ComposableExport]
    [ComposablePartBase(ComposablePartCreationPolicy.NonShared)]
    public class CaptureDetailViewModel : PageBase
    {
        #region GamecasterModule

        /// <summary>
        /// The <see cref="GamecasterModule" /> property's name.
        /// </summary>
        public const string GamecasterModulePropertyName = "GamecasterModule";

        /// <summary>
        /// Service module injected through the constructor; its Config.CommonConfig receives the
        /// chosen folder.
        /// </summary>
        private GamecasterServiceModule _GamecasterModule;

        /// <summary>
        /// Sets and gets the GamecasterModule property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public GamecasterServiceModule GamecasterModule
        {
            get
            {
                return _GamecasterModule;
            }

            set
            {
                // Skips the notification when the same instance is assigned again.
                if (_GamecasterModule == value)
                {
                    return;
                }

                _GamecasterModule = value;
                OnPropertyChanged(GamecasterModulePropertyName);
            }
        }

        #endregion GamecasterModule

        #region Action

        #region SelectFoloderCommand

        private DelegateCommand _SelectFoloderCommand;

        /// <summary>
        /// Gets the SelectFoloderCommand.
        /// </summary>
        public DelegateCommand SelectFoloderCommand
        {
            get
            {
                return _SelectFoloderCommand ?? (_SelectFoloderCommand = new DelegateCommand(ExecuteSelectFoloderCommand));
            }
        }

        private void ExecuteSelectFoloderCommand()
        {
            try
            {
                string path = null;
                // CommonOpenFileDialog needs a platform that supports the common file dialogs;
                // otherwise the Windows Forms FolderBrowserDialog is used.
                if (CommonFileDialog.IsPlatformSupported)
                {
                    var cfd = new CommonOpenFileDialog();
                    cfd.IsFolderPicker = true;
                    cfd.ShowHiddenItems = true;
                    if (cfd.ShowDialog() == CommonFileDialogResult.Ok)
                    {
                        path = cfd.FileName;
                    }
                }
                else
                {
                    var dlg = new FolderBrowserDialog();
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        path = dlg.SelectedPath;
                    }
                }
                // A cancelled dialog leaves path null, so the configured directory is left
                // unchanged.
                if (string.IsNullOrEmpty(path))
                {
                    return;
                }
                this.GamecasterModule.Config.CommonConfig.CaptureFileSaveDirectory = path;
            }
            catch (Exception)
            {
                // Any failure while showing either dialog or writing the setting ends in a
                // localized error message rather than a thrown exception.
                MelraZoMessageBox.Show(LanguageService.GetText("OpenFolderFailed"));
            }
        }
        #endregion

        #endregion

        #region Cons
        /// <summary>
        /// MEF builds a new instance for each import because of the NonShared creation policy, and
        /// passes in the service module.
        /// </summary>
        [ComposableImportingConstructor]
        public CaptureDetailViewModel(GamecasterServiceModule gamecasterServiceModule)
        {
            this.GamecasterModule = gamecasterServiceModule;
        }
        #endregion
    }
}
