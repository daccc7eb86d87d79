/*
 * MEF creates a new view for each import, and its importing constructor attaches the injected
 * ZSilverRewardNotificationViewModel as its DataContext after the XAML loads.
 */
using System.ComponentModel.Composition;
using MelraZo.ViewModels;

namespace MelraZo.Views
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public partial class ZSilverRewardNotificationView
    {
        #region Constructors

        /// <summary>
        /// Used alone, this leaves DataContext unset; the importing constructor chains here first.
        /// </summary>
        public ZSilverRewardNotificationView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public ZSilverRewardNotificationView(ZSilverRewardNotificationViewModel vm) : this()
        {
            DataContext = vm;
        }

        #endregion Constructors
    }
}
