/*
 * Tweak view that MEF builds. The parameterless constructor loads the XAML and captures the
 * TweakItemsCVS resource. The importing constructor sets the view model as DataContext and then
 * hands that CollectionViewSource to it.
 */
using MelraZo.Modules.Booster.ViewModels;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Data;

namespace MelraZo.Modules.Booster.Views
{
    /// <summary>
    /// TweakView.xaml 
    /// </summary>
    [Export("Booster_Tweak"), PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TweakView : UserControl
    {
        private CollectionViewSource _tweakItemsCVS;

        public TweakView()
        {
            InitializeComponent();
            // Resources exist only after InitializeComponent, so this lookup must follow it. The
            // as-cast gives null if the resource has another type.
            this._tweakItemsCVS = this.Resources["TweakItemsCVS"] as CollectionViewSource;
        }

        [ImportingConstructor]
        public TweakView(TweakViewModel vm)
            : this()
        {
            //注意顺序
            this.DataContext = vm;
            // The chained constructor has already filled _tweakItemsCVS, so the view model gets
            // the loaded source and not null.
            vm.TweakItemsView = this._tweakItemsCVS;
        }

    }
}
