/*
 * This settings page is exported under the "Settings_About" contract name, created anew for each
 * import, and has the injected SettingsAboutViewModel as its DataContext.
 */
using System.ComponentModel.Composition;
using MelraZo.ViewModels;

namespace MelraZo.Views
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("Settings_About")]
    public partial class SettingsAboutView
    {
        #region Constructors

        public SettingsAboutView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() loads the XAML before the view model is attached.
        /// </summary>
        [ImportingConstructor]
        public SettingsAboutView(SettingsAboutViewModel vm) : this()
        {
            DataContext = vm;
        }

        #endregion Constructors
    }
}
