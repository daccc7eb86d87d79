/*
 * The main booster view, exported as "Booster_Boost" with BoosterViewModel as its DataContext.
 * Three button handlers navigate by contract name to the defrag, tweak and boost configuration
 * views. The other handlers react to named panels becoming visible for the boost, tweak and defrag
 * stages: during the run, restoring, and after completion. Each starts the storyboard for that
 * stage. Whatever toggles the panels' visibility drives every animation here. FindResource
 * exceptions are not caught.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Modules.Booster.ViewModels;

namespace MelraZo.Modules.Booster.Views
{
    /// <summary>
    /// Interaction logic for BoosterViewEx.xaml
    /// </summary>
    [Export("Booster_Boost")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BoosterViewEx : UserControl
    {
        public BoosterViewEx()
        {
            this.InitializeComponent();
        }

        [ImportingConstructor]
        public BoosterViewEx(BoosterViewModel vm) : this()
        {
            DataContext = vm;
        }

        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            // "Booster_Defrag" is the contract DefragView exports under.
            NavigationService.Navigate("Booster_Defrag");
        }

        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate("Booster_Tweak");
        }

        private void Button_Click_8(object sender, RoutedEventArgs e)
        {
            // "Booster_BoostConfig" is the contract BoostView exports under.
            NavigationService.Navigate("Booster_BoostConfig");
        }

        private void spDuringBoost_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisibleChanged fires on hiding as well as showing; this check limits the animation
            // to the panel appearing.
            if(spDuringBoost.IsVisible)
            {
                // FindResource searches this control's resources, then its ancestors and the
                // application. The key therefore resolves from this view's tree, even though the
                // pop-up views use the same name.
                var ani = FindResource("BoostProcessingStoryboard") as Storyboard;
                if (ani != null) ani.Begin();
            }
        }

        private void spRetoringBoost_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (spRetoringBoost.IsVisible)
            {
                // Restoring boost plays its own storyboard; processing and restoring are separate
                // panels with separate handlers.
                var ani = FindResource("BoostRestoringStoryboard") as Storyboard;
                if (ani != null) ani.Begin();
            }
        }

        private void spRetoringTweak_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (spRetoringTweak.IsVisible)
            {
                // The tweak panels follow the same pattern with Tweak-prefixed storyboard keys.
                var ani = FindResource("TweakRestoringStoryboard") as Storyboard;
                if (ani != null) ani.Begin();
            }
        }

        private void spDuringTweak_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (spDuringTweak.IsVisible)
            {
                var ani = FindResource("TweakProcessingStoryboard") as Storyboard;
                if (ani != null) ani.Begin();
            }
        }

        private void spRetoringDefrag_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void spDuringDefrag_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (spDuringDefrag.IsVisible)
            {
                var ani = FindResource("DefragProcessingStoryboard") as Storyboard;
                if (ani != null) ani.Begin();
            }
        }

        private void spAfterDefrag_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(spAfterDefrag.IsVisible)
            {
                // The "after" panels each play an appear storyboard instead of a processing one.
                var ani = FindResource("DefragPanelAppearStoryboard") as Storyboard;
                if(ani!= null)ani.Begin();
            }
        }

        private void spAfterBoost_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (spAfterBoost.IsVisible)
            {
                var ani = FindResource("BoostPanelAppearStoryboard") as Storyboard;
                if (ani != null) ani.Begin();
            }
        }

        private void spAfterTweak_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (spAfterTweak.IsVisible)
            {
                var ani = FindResource("TweakPanelAppearStoryboard") as Storyboard;
                if (ani != null) ani.Begin();
            }
        }
    }
}
