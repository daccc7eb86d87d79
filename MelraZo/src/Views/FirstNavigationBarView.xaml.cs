/*
 * MEF creates a new view for each import, and its importing constructor attaches the injected
 * FirstNavigationBarViewModel as DataContext.
 */
using System.ComponentModel.Composition;
using MelraZo.ViewModels;

namespace MelraZo.Views
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public partial class FirstNavigationBarView
    {
        #region Constructors

        /// <summary>
        /// Used alone, this leaves DataContext unset; the importing constructor chains here so the
        /// XAML loads first.
        /// </summary>
        public FirstNavigationBarView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public FirstNavigationBarView(FirstNavigationBarViewModel vm) : this()
        {
            DataContext = vm;
        }

        #endregion Constructors
    }
}
