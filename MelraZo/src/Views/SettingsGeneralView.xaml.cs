/*
 * This settings page is exported under the "Settings_General" contract name, created anew for each
 * import, and has the injected SettingsGeneralViewModel as its DataContext.
 */
using System.ComponentModel.Composition;
using MelraZo.ViewModels;

namespace MelraZo.Views
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("Settings_General")]
    public partial class SettingsGeneralView
    {
        #region Constructors

        public SettingsGeneralView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() loads the XAML before the view model is attached.
        /// </summary>
        [ImportingConstructor]
        public SettingsGeneralView(SettingsGeneralViewModel vm) : this()
        {
            DataContext = vm;
        }

        #endregion Constructors
    }
}
