/*
 * Each import makes a new ZsilverGameStartInfoView under its contract name. The view takes the
 * injected ZsilverGameStartInfoViewModel as DataContext and has no other logic.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using MelraZo.Modules.Games.ViewModels;

namespace MelraZo.Modules.Games.Views
{
    /// <summary>
    /// Desktop notice shown when a game that earns ZSilver starts.
    /// </summary>
    [Export("Games_ZsilverGameStartInfo")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ZsilverGameStartInfoView : UserControl
    {
        public ZsilverGameStartInfoView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public ZsilverGameStartInfoView(ZsilverGameStartInfoViewModel vm)
            : this()
        {
            DataContext = vm;
        }
    }
}
