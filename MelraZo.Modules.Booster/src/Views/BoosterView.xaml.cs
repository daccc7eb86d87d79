/*
 * Code-behind for the booster page, exported under "Booster_BoostEx" with a new instance for each
 * import and built by MEF with its view model as DataContext. Three buttons navigate to the
 * defrag, tweak and boost-config pages. Each state panel's visibility handler starts its own
 * storyboard whenever that panel appears, so the animation replays every time the bound state
 * shows it again.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MelraZo.Common.Navigation;
using MelraZo.Modules.Booster.ViewModels;

namespace MelraZo.Modules.Booster.Views
{
    /// <summary>
    /// Interaction logic for Boosterview.xaml
    /// </summary>
    [Export("Booster_BoostEx")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BoosterView : UserControl
    {
        /// <summary>
        /// Loads the XAML; the importing constructor chains here so the controls exist before
        /// DataContext is set.
        /// </summary>
        public BoosterView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public BoosterView(BoosterViewModel vm)
            : this()
        {
            // Bindings in the XAML resolve against this view model.
            DataContext = vm;
        }

        //查看defrag 的结果
        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate("Booster_Defrag");
        }

        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate("Booster_Tweak");
        }

        private void Button_Click_8(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate("Booster_BoostConfig");
        }

        private void spDuringBoost_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisibleChanged fires on both show and hide, so the check starts the animation only
            // on show; FindResource throws for a missing key, and the null-conditional covers only
            // a resource that is not a Storyboard.
            if (spDuringBoost.IsVisible)
            {
                (this.FindResource("BoostProcessingStoryboard") as Storyboard)?.Begin();
            }
        }

        private void spRetoringBoost_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Same pattern as the processing panel, with the boost-restoring storyboard.
            if (spRetoringBoost.IsVisible)
            {
                (this.FindResource("BoostRestoringStoryboard") as Storyboard)?.Begin();
            }
        }

        private void spRetoringTweak_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (spRetoringTweak.IsVisible)
            {
                (this.FindResource("TweakRestoringStoryboard") as Storyboard)?.Begin();
            }
        }

        private void spDuringTweak_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Tweak processing and restoring each have their own storyboard key.
            if (spDuringTweak.IsVisible)
            {
                (this.FindResource("TweakProcessingStoryboard") as Storyboard)?.Begin();
            }
        }

        private void spRetoringDefrag_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void spDuringDefrag_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Starts the defrag progress animation while the defrag panel is visible.
            if (spDuringDefrag.IsVisible)
            {
                (this.FindResource("DefragProcessingStoryboard") as Storyboard)?.Begin();
            }
        }

        private void spAfterDefrag_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The three result panels use appear storyboards, so each result view animates in when
            // its task finishes.
            if (spAfterDefrag.IsVisible)
            {
                (this.FindResource("DefragPanelAppearStoryboard") as Storyboard)?.Begin();
            }
        }

        private void spAfterBoost_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (spAfterBoost.IsVisible)
            {
                (this.FindResource("BoostPanelAppearStoryboard") as Storyboard)?.Begin();
            }
        }

        private void spAfterTweak_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (spAfterTweak.IsVisible)
            {
                (this.FindResource("TweakPanelAppearStoryboard") as Storyboard)?.Begin();
            }
        }
    }
}
