/*
 * Backs a stream-details page that exposes the Gamecaster service module and a command that opens
 * a dialog for editing the BRB path. The command fills an EditPathNotification from the module's
 * common config and its DefaultBRB value, then raises it through EditBRBRequest, which the view
 * listens to.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Ixtelin.Toolkit.Language;
using MelraZo.Common.Navigation;
using MelraZo.Modules.Gamecaster.INotifications;
using MelraZo.Services.Gamecaster;

namespace MelraZo.Modules.Gamecaster.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StreamDetailViewModel : PageBase
    {
        #region User Interaction

        /// <summary>
        /// The view subscribes to this request; EditBRBCommand raises it with the path data.
        /// </summary>
        public InteractionRequest<EditPathNotification> EditBRBRequest { get; } =
            new InteractionRequest<EditPathNotification>();

        #endregion

        [ImportingConstructor]
        public StreamDetailViewModel(GamecasterServiceModule gamecasterServiceModule)
        {
            GamecasterModule = gamecasterServiceModule;
        }
        private DelegateCommand editBRBCommand;
        public DelegateCommand EditBRBCommand
        {
            get
            {
                // Built once on first use. It has no CanExecute, so it is always enabled, and
                // GamecasterModule.Config must be non-null when it runs or the property access
                // throws.
                return editBRBCommand ??
                       (editBRBCommand =
                        new DelegateCommand(
                            () =>
                            {
                                var notification = new EditPathNotification
                                {
                                    Title = LanguageService.GetText("Gamecaster_EditBRB"),
                                    CommonConfig = GamecasterModule.Config.CommonConfig,
                                    DefaultPath = _GamecasterModule.DefaultBRB
                                };
                                // The callback is empty, so nothing is read back here after the
                                // dialog closes.
                                EditBRBRequest.Raise(notification, result =>
                                {
                                });
                            }));
            }
        }



        #region GamecasterModule Property

        public const String GamecasterModulePropertyName = "GamecasterModule";
        private GamecasterServiceModule _GamecasterModule;

        /// <summary>
        /// Raises a change notification when replaced, so bindings to the module follow a new
        /// instance.
        /// </summary>
        public GamecasterServiceModule GamecasterModule
        {
            get { return _GamecasterModule; }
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

        #endregion
    }
}
