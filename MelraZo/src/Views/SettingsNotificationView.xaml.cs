/*
 * A MEF-exported view under the contract "Settings_Notification". Each import creates a new
 * instance, and the importing constructor sets the supplied view model as its DataContext.
 */
using System.ComponentModel.Composition;
using MelraZo.ViewModels;

namespace MelraZo.Views
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("Settings_Notification")]
    public partial class SettingsNotificationView
    {
        #region Constructors

        public SettingsNotificationView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public SettingsNotificationView(SettingsNotificationViewModel vm) : this()
        {
            DataContext = vm;
        }

        #endregion Constructors
    }
}
