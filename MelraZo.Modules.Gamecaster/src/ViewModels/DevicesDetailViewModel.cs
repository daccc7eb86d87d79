/*
 * Backs the devices page by exposing the injected Gamecaster service module, plus two thin
 * asynchronous wrappers that open and close the webcam through its GameCasterService.
 * OpenCameraAsync must be handed a window handle and yields the device size data. CloseWebcamAsync
 * returns the service's task directly.
 */
namespace MelraZo.Modules.Gamecaster.ViewModels
{
    using MelraZo.Common.Navigation;
    using MelraZo.Services.Gamecaster;

    using Ixtelin.GameCaster.Common.Device;

    using System;
    using System.Threading.Tasks;

    using ComposableExport = System.ComponentModel.Composition.ExportAttribute;
    using ComposableImportingConstructor = System.ComponentModel.Composition.ImportingConstructorAttribute;
    using ComposablePartBase = System.ComponentModel.Composition.PartCreationPolicyAttribute;
    using ComposablePartCreationPolicy = System.ComponentModel.Composition.CreationPolicy;

    [ComposableExport]
    [ComposablePartBase(ComposablePartCreationPolicy.NonShared)]
    public class DevicesDetailViewModel : PageBase
    {
        #region GamecasterModule

        /// <summary>
        /// The <see cref="GamecasterModule" /> property's name.
        /// </summary>
        public const string GamecasterModulePropertyName = "GamecasterModule";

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
                // Assigning the same module again raises no change notification.
                if (_GamecasterModule == value)
                {
                    return;
                }

                _GamecasterModule = value;
                OnPropertyChanged(GamecasterModulePropertyName);
            }
        }

        #endregion GamecasterModule

        #region Func
        /// <summary>
        /// Passes the handle straight to OpenWebcamOutGame and returns its task unawaited, so any
        /// exception surfaces to whoever awaits it. Being internal, it is callable only from this
        /// assembly.
        /// </summary>
        internal Task<DeviceSizeData> OpenCameraAsync(IntPtr handle)
        {
            return this.GamecasterModule.GameCasterService.OpenWebcamOutGame(handle);
        }

        /// <summary>
        /// Returns the service's close task without awaiting it.
        /// </summary>
        internal Task CloseWebcamAsync()
        {
            return this.GamecasterModule.GameCasterService.CloseWebcam();
        }
        #endregion

        #region Cons
        /// <summary>
        /// MEF creates a separate instance per import and injects the service module here.
        /// </summary>
        [ComposableImportingConstructor]
        public DevicesDetailViewModel(GamecasterServiceModule gamecasterServiceModule)
        {
            this.GamecasterModule = gamecasterServiceModule;
        }
        #endregion
    }
}
