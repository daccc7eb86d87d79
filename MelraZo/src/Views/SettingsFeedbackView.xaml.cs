/*
 * This settings page is exported under the "Settings_Feedback" contract name and created anew for
 * each import; it gives its view model a reference to itself and uses that view model as
 * DataContext.
 */
using System.ComponentModel.Composition;
using MelraZo.ViewModels;

namespace MelraZo.Views
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("Settings_Feedback")]
    public partial class SettingsFeedbackView
    {
        #region Constructors

        public SettingsFeedbackView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public SettingsFeedbackView(SettingsFeedbackViewModel vm) : this()
        {
            // The view model sizes the view from a FeedbackNotification's ViewWidth.
            vm.View = this;
            // The view is handed over before DataContext is set, so the view model already holds
            // it when the bindings first evaluate.
            DataContext = vm;
        }

        #endregion Constructors
    }
}
