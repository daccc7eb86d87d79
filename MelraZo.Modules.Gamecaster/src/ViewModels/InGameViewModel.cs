/*
 * Backs the in-game settings page and opens the two image-editing dialogs. Each command builds an
 * EditPathNotification with a localized title, the module's CommonConfig and the module's default
 * image path, and raises it on its own InteractionRequest. The dialog that handles the request
 * edits the configuration itself, so the callbacks are empty. Under the Shared creation policy,
 * every import of this view model receives the same instance.
 */
namespace MelraZo.Modules.Gamecaster.ViewModels
{
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using MelraZo.Common.Navigation;
    using MelraZo.Modules.Gamecaster.INotifications;
    using MelraZo.Services.Gamecaster;
    using Ixtelin.GameCaster.Common;
    using Ixtelin.GameCaster.Common.Device;
    using Ixtelin.Toolkit.Language;

    using System;

    using ComposableExport = System.ComponentModel.Composition.ExportAttribute;
    using ComposableImportingConstructor = System.ComponentModel.Composition.ImportingConstructorAttribute;
    using ComposablePartBase = System.ComponentModel.Composition.PartCreationPolicyAttribute;
    using ComposablePartCreationPolicy = System.ComponentModel.Composition.CreationPolicy;

    [ComposableExport]
    [ComposablePartBase(ComposablePartCreationPolicy.Shared)]
    public class InGameViewModel : PageBase
    {
        #region GamecasterModule

        /// <summary>
        /// The <see cref="GamecasterModule" /> property's name.
        /// </summary>
        public const string GamecasterModulePropertyName = "GamecasterModule";

        /// <summary>
        /// Service module that supplies the configuration and the default image paths passed to the
        /// dialogs.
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
                if (_GamecasterModule == value)
                {
                    return;
                }

                _GamecasterModule = value;
                OnPropertyChanged(GamecasterModulePropertyName);
            }
        }

        #endregion GamecasterModule

        #region Cons
        /// <summary>
        /// Called once by MEF under the Shared policy, so the module injected here serves every
        /// view that imports this view model.
        /// </summary>
        [ComposableImportingConstructor]
        public InGameViewModel(GamecasterServiceModule gamecasterModule)
        {
            this.GamecasterModule = gamecasterModule;
        }
        #endregion

        #region Interaction
        #region EditBRB
        /// <summary>
        /// Gets the EditBRBRequest interaction request.
        /// </summary>
        public InteractionRequest<EditPathNotification> EditBRBRequest { get; } = new InteractionRequest<EditPathNotification>();

        #endregion

        #region EditLogo
        /// <summary>
        /// Gets the EditLogoRequest interaction request.
        /// </summary>
        public InteractionRequest<EditPathNotification> EditLogoRequest { get; } = new InteractionRequest<EditPathNotification>();

        #endregion        
        #endregion

        #region Action
        #region EditBRBCommand

        private DelegateCommand _EditBRBCommand;

        /// <summary>
        /// Gets the EditBRBCommand.
        /// </summary>
        public DelegateCommand EditBRBCommand
        {
            get
            {
                return _EditBRBCommand ?? (_EditBRBCommand = new DelegateCommand(ExecuteEditBRBCommand));
            }
        }

        /// <summary>
        /// Raises EditBRBRequest with the configuration and DefaultBRB; these are the fields
        /// EditBRBViewModel.OnNotificationChanged reads. Any save happens inside the dialog, which
        /// leaves nothing for the callback to do.
        /// </summary>
        private void ExecuteEditBRBCommand()
        {
            // The title comes from the language service, so the dialog caption follows the current
            // language.
            var notification = new EditPathNotification
            {
                Title = LanguageService.GetText("Gamecaster_EditBRB"),
                CommonConfig = GamecasterModule.Config.CommonConfig,
                DefaultPath = _GamecasterModule.DefaultBRB
            };
            EditBRBRequest.Raise(notification, result =>
            {
            });
        }
        #endregion

        #region EditLogoCommand

        private DelegateCommand _EditLogoCommand;

        /// <summary>
        /// Gets the EditLogoCommand.
        /// </summary>
        public DelegateCommand EditLogoCommand
        {
            get
            {
                return _EditLogoCommand ?? (_EditLogoCommand = new DelegateCommand(ExecuteEditLogoCommand));
            }
        }

        /// <summary>
        /// Same flow for the watermark, passing DefaultLogo as the default path the dialog can
        /// reset to.
        /// </summary>
        private void ExecuteEditLogoCommand()
        {
            var notification = new EditPathNotification
            {
                Title = LanguageService.GetText("Gamecaster_CusWaterMark"),
                CommonConfig = GamecasterModule.Config.CommonConfig,
                DefaultPath = _GamecasterModule.DefaultLogo
            };
            EditLogoRequest.Raise(notification, result =>
            {
            });
        }
        #endregion
        #endregion
    }
}
