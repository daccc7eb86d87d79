/*
 * The boost configuration view, exported as "Booster_BoostConfig". The constructor binds
 * BoostViewModel, clears its IsInit flag and sets sorting and grouping on four
 * CollectionViewSource resources declared in the XAML. Focus handlers on the hotkey text box lock
 * the view model's hotkey while the box has keyboard focus and unlock it when focus leaves.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Booster.Model;
using MelraZo.Modules.Booster.ViewModels;
using MelraZo.Toolkit.Controls;

namespace MelraZo.Modules.Booster.Views
{
    /// <summary>
    /// Interaction logic for BoostView.xaml
    /// </summary>
    [Export("Booster_BoostConfig")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BoostView : UserControl
    {
        private BoostViewModel vm;

        public BoostView()
        {
            this.InitializeComponent();
        }

        [ImportingConstructor]
        public BoostView(BoostViewModel vm) : this()
        {
            DataContext = vm;
            this.vm = vm;
            // Reset on every new view instance, because MEF builds a fresh view per import.
            vm.IsInit = false;
            // The resources exist because this() has already run InitializeComponent. A missing
            // key or a resource of another type gives null here, and the Add calls below would
            // then throw NullReferenceException.
            var servicesCVS = Resources["ServicesCVS"] as CollectionViewSource;
            var processesCVS = Resources["ProcessesCVS"] as CollectionViewSource;
            var othersCVS = Resources["OthersCVS"] as CollectionViewSource;
            var nonWinServicesCVS = Resources["NonWinServicesCVS"] as CollectionViewSource;
            servicesCVS.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            // Sorting BlackList descending puts true before false, so blacklisted processes come
            // first, ordered by Name within each group.
            processesCVS.SortDescriptions.Add(new SortDescription("BlackList", ListSortDirection.Descending));
            processesCVS.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            // Grouping on the same property gives one group per BlackList value, in the sort order
            // set above.
            processesCVS.GroupDescriptions.Add(new PropertyGroupDescription("BlackList"));
            othersCVS.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            nonWinServicesCVS.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }

        private void HotkeyTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The null check covers the parameterless constructor, where no view model is stored.
            if(vm != null)
                vm.SetHotkeyLocked(true);
        }

        private void HotkeyTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if(vm != null)
                vm.SetHotkeyLocked(false);
        }
    }
}
