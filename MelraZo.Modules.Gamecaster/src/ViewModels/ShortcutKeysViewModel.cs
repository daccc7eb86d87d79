/*
 * Exposes the Gamecaster service module to the shortcut-keys page so its view can bind to it.
 */
using System;
using System.ComponentModel.Composition;
using MelraZo.Common.Navigation;
using MelraZo.Services.Gamecaster;

namespace MelraZo.Modules.Gamecaster.ViewModels
{
    /// <summary>
    /// Shared means one instance is reused for every import, unlike the NonShared media and
    /// stream-detail view models.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ShortcutKeysViewModel : PageBase
    {
        [ImportingConstructor]
        public ShortcutKeysViewModel(GamecasterServiceModule gamecasterModule)
        {
            // Assigned through the property setter, which raises a change notification only when
            // the value differs.
            GamecasterCommonVM = gamecasterModule;
        }
        #region GamecasterCommonVM Property

        public const String GamecasterCommonVMPropertyName = "GamecasterCommonVM";
        private GamecasterServiceModule _GamecasterCommonVM;

        public GamecasterServiceModule GamecasterCommonVM
        {
            get { return _GamecasterCommonVM; }
            set
            {
                if (_GamecasterCommonVM == value)
                {
                    return;
                }
                _GamecasterCommonVM = value;
                OnPropertyChanged(GamecasterCommonVMPropertyName);
            }
        }

        #endregion

    }
}
