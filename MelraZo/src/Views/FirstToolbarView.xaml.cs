/*
 * MEF creates a new toolbar view for each import, and its importing constructor loads the XAML and
 * then sets the injected FirstToolbarViewModel as DataContext.
 */
using System.ComponentModel.Composition;
using MelraZo.ViewModels;

namespace MelraZo.Views
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public partial class FirstToolbarView
    {
        #region Constructors

        public FirstToolbarView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public FirstToolbarView(FirstToolbarViewModel vm) : this()
        {
            DataContext = vm;
        }

        #endregion Constructors
    }
}
