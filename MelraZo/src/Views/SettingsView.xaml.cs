/*
 * The settings view, exported under the "Settings" contract name, is created anew for each import
 * with the injected SettingsViewModel as its DataContext.
 */
using System.ComponentModel.Composition;
using MelraZo.ViewModels;

namespace MelraZo.Views
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("Settings")]
    public partial class SettingsView
    {
        #region Constructors

        /// <summary>
        /// Used alone, this leaves DataContext unset; the importing constructor chains here first.
        /// </summary>
        public SettingsView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public SettingsView(SettingsViewModel vm) : this()
        {
            DataContext = vm;
        }

        #endregion Constructors
    }
}
