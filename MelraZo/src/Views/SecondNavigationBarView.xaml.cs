/*
 * MEF creates a new view for each import, and its importing constructor attaches the injected
 * SecondNavigationBarViewModel as DataContext.
 */
using System.ComponentModel.Composition;
using MelraZo.ViewModels;

namespace MelraZo.Views
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public partial class SecondNavigationBarView
    {
        #region Constructors

        /// <summary>
        /// Used alone, this leaves DataContext unset; the importing constructor chains here first.
        /// </summary>
        public SecondNavigationBarView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public SecondNavigationBarView(SecondNavigationBarViewModel vm) : this()
        {
            DataContext = vm;
        }

        #endregion Constructors
    }
}
