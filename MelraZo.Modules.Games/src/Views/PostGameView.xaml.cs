using MelraZo.Modules.Games.ViewModels;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace MelraZo.Modules.Games.Views
{
    /// <summary>
    /// Interaction logic for PostGameView.
    /// </summary>
    [Export("Games_PostGame")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PostGameView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the PostGameView class.
        /// </summary>
        public PostGameView()
        {
            // Required so that the XAML content exists before the DataContext is set.
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the PostGameView class.
        /// </summary>
        [ImportingConstructor]
        public PostGameView(PostGameViewModel vm) : this()
        {
            this.DataContext = vm;
        }
    }
}
