/*
 * Exported as Deals_Settings; a new instance is created per import and uses the injected
 * SettingsViewModel as its data context, with no other code-behind logic.
 */
using System.ComponentModel.Composition;
using System.Windows;
using MelraZo.Common.Logging;
using MelraZo.Modules.Deals.ViewModels;

namespace MelraZo.Modules.Deals.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    [Export("Deals_Settings")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SettingsView
    {
        public SettingsView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public SettingsView(SettingsViewModel vm)
            : this()
        {
            DataContext = vm;
        }
    }
}
