using System.ComponentModel.Composition;
using MelraZo.ViewModels;

namespace MelraZo.Views
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public partial class SecondToolbarView
    {
        #region Constructors

        public SecondToolbarView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The notification centre lists the app notifications behind the toolbar's notification
        /// button, so it is created with the toolbar.
        /// </summary>
        [ImportingConstructor]
        public SecondToolbarView(SecondToolbarViewModel vm, NotificationCenterViewModel notificationCenter) : this()
        {
            DataContext = vm;
            NotificationCenterHost.DataContext = notificationCenter;
        }

        #endregion Constructors
    }
}
