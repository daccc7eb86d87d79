/*
 * Code-behind of the edit-game dialog. MEF creates a new view for each import (NonShared), and the
 * importing constructor only sets the EditGameViewModel as DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using MelraZo.Modules.Games.ViewModels;

namespace MelraZo.Modules.Games.Views
{
    /// <summary>
    /// Edit-game dialog: nickname, launch parameters and work directory.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class EditGameView : UserControl
    {
        public EditGameView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public EditGameView(EditGameViewModel vm)
            : this()
        {
            DataContext = vm;
        }
    }
}
