/*
 * Shows the same boost state animations as the pop-up view, under the "Booster_BoostSystemMessage"
 * contract. It also binds to BoostPopupViewModel, and MEF makes a new instance per import. Loaded
 * picks an opening storyboard from BoostState, and StateChanged picks a closing one. Neither
 * handler catches exceptions, so a missing storyboard key makes FindResource throw into whoever
 * raised Loaded or StateChanged.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Booster.Model;
using MelraZo.Modules.Booster.ViewModels;

namespace MelraZo.Modules.Booster.Views
{
    /// <summary>
    /// Interaction logic for BoostSystemMessageView.xaml
    /// </summary>
    [Export("Booster_BoostSystemMessage")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BoostSystemMessageView : UserControl
    {
        /// <summary>
        /// Null when the parameterless constructor is used, since only the importing constructor
        /// assigns it and hooks the events.
        /// </summary>
        private BoostPopupViewModel vm;

        public BoostSystemMessageView()
        {
            this.InitializeComponent();
        }

        [ImportingConstructor]
        public BoostSystemMessageView(BoostPopupViewModel vm) : this()
        {
            DataContext = vm;
            this.vm = vm;
            this.vm.StateChanged += Vm_StateChanged;
            this.Loaded += BoostPopupView_Loaded;
        }

        private void Vm_StateChanged(object sender, TaskStates e)
        {
            // Completed plays the processing close animation and Ready plays the restoring one;
            // any other state is ignored.
            if (e == TaskStates.Completed)
            {
                var ani = FindResource("BoostProcessingCloseStoryboard") as Storyboard;
                if (ani != null) ani.Begin();
            }
            else if (e == TaskStates.Ready)
            {
                var ani = FindResource("BoostRestoringCloseStoryboard") as Storyboard;
                if (ani != null) ani.Begin();
            }
        }

        private void BoostPopupView_Loaded(object sender, RoutedEventArgs e)
        {
            // Only Processing and Restoring have an opening storyboard.
            if (vm.BoostState == TaskStates.Processing)
            {
                var ani = FindResource("BoostProcessingStoryboard") as Storyboard;
                if (ani != null) ani.Begin();
            }
            else if (vm.BoostState == TaskStates.Restoring)
            {
                var ani = FindResource("BoostRestoringStoryboard") as Storyboard;
                if (ani != null) ani.Begin();
            }
        }
    }
}
