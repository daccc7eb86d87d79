/*
 * A WPF control that animates a boost task's progress pop-up. MEF creates a new instance for each
 * import under the "Booster_BoostPopUp" contract. The importing constructor makes the view model
 * the DataContext and subscribes to its StateChanged event and to this control's Loaded event. On
 * Loaded, an opening storyboard is chosen from the model's current BoostState. Later StateChanged
 * events for Completed or Ready start the matching closing storyboard. Storyboard failures in
 * either handler are logged and not rethrown.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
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
    /// Interaction logic for BoostPopupView.xaml
    /// </summary>
    [Export("Booster_BoostPopUp")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BoostPopupView : UserControl
    {
        /// <summary>
        /// Set only by the importing constructor; with the parameterless constructor it stays null
        /// and no handlers are attached.
        /// </summary>
        private BoostPopupViewModel vm;

        public BoostPopupView()
        {
            this.InitializeComponent();
        }

        [ImportingConstructor]
        public BoostPopupView(BoostPopupViewModel vm): this()
        {
            DataContext = vm;
            this.vm = vm;
            this.vm.StateChanged += Vm_StateChanged;
            this.Loaded += BoostPopupView_Loaded;
        }

        private void Vm_StateChanged(object sender, TaskStates e)
        {
            try
            {
                // Only Completed and Ready have a closing animation; any other state starts
                // nothing.
                if (e == TaskStates.Completed)
                {
                    // FindResource throws if the key is missing, and the exception is caught
                    // below; the `as` check only covers a resource of another type.
                    var ani = FindResource("BoostProcessingCloseStoryboard") as Storyboard;
                    if (ani != null) ani.Begin();
                }
                else if (e == TaskStates.Ready)
                {
                    var ani = FindResource("BoostRestoringCloseStoryboard") as Storyboard;
                    if (ani != null) ani.Begin();
                }
            }
            catch (Exception ex)
            {
                // Swallowing here keeps a failed animation from propagating back into the view
                // model's event raiser.
                LogService.Error("BoostPopupView storyboard failed : " + ex.Message + ex.StackTrace);
            }
        }

        private void BoostPopupView_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reads the state once at load time, so a task already Processing or Restoring
                // when the control appears still gets its opening animation.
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
            catch (Exception ex)
            {
                LogService.Error("BoostPopupView storyboard failed : " + ex.Message + ex.StackTrace);
            }
        }
    }
}
