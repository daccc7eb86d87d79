/*
 * The defrag view, exported as "Booster_Defrag" and created per import by MEF. Its only code binds
 * DefragViewModel as the DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Modules.Booster.ViewModels;

namespace MelraZo.Modules.Booster.Views
{
    /// <summary>
    /// Interaction logic for DefragView.xaml
    /// </summary>
    [Export("Booster_Defrag")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DefragView : UserControl
    {
        public DefragView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// MEF uses this constructor; the parameterless one leaves DataContext unset.
        /// </summary>
        [ImportingConstructor]
        public DefragView(DefragViewModel vm) : this()
        {
            DataContext = vm;
        }
    }
}
