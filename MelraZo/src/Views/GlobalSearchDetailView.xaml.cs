/*
 * This is the global search detail view, exported under the "GlobalSearch_Detail" contract name
 * and created anew for each import, with the injected GlobalSearchDetailViewModel as its
 * DataContext.
 */
using System.ComponentModel.Composition;
using MelraZo.ViewModels;

namespace MelraZo.Views
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("GlobalSearch_Detail")]
    public partial class GlobalSearchDetailView
    {
        #region Constructors

        public GlobalSearchDetailView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() ensures InitializeComponent has run before the view model is
        /// attached.
        /// </summary>
        [ImportingConstructor]
        public GlobalSearchDetailView(GlobalSearchDetailViewModel vm) : this()
        {
            DataContext = vm;
        }

        #endregion Constructors
    }
}
