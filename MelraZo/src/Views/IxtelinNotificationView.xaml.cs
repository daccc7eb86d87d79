/*
 * MEF creates a new view for each import, and its importing constructor attaches the injected
 * IxtelinNotificationViewModel as DataContext.
 */
using System.ComponentModel.Composition;
using MelraZo.ViewModels;

namespace MelraZo.Views
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public partial class IxtelinNotificationView
    {
        #region Constructors

        /// <summary>
        /// Used alone, this leaves DataContext unset; the importing constructor chains here first.
        /// </summary>
        public IxtelinNotificationView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public IxtelinNotificationView(IxtelinNotificationViewModel vm) : this()
        {
            DataContext = vm;
        }

        #endregion Constructors
    }
}
