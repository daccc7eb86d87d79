/*
 * Search module view that drives periodic refreshes of its own bound elements. The importing
 * constructor creates an UpdateTimerManager and subscribes to its Update event, and the timer
 * starts when the control loads. Elements register through RegisterTimerUpdater. On each update,
 * any updater whose element is no longer inside this view is dropped, while
 * Promotion1RemainingTime updaters get their bindings re-read. Release disposes the manager.
 */
using System.Windows;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using Ixtelin.Toolkit.Controls;
using Ixtelin.Toolkit.Language;
using MelraZo.Common.Common;
using MelraZo.Modules.Deals.ViewModels;

namespace MelraZo.Modules.Deals.Views
{
    /// <summary>
    /// Interaction logic for SearchModuleView.xaml
    /// </summary>
    [Export("Deals_SearchModule")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SearchModuleView : IUpdaterTimer, IRelease
    {
        private UpdateTimerManager _updateTimerManager;

        public SearchModuleView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public SearchModuleView(SearchModuleViewModel vm)
            : this()
        {
            DataContext = vm;

            _updateTimerManager = new UpdateTimerManager();
            _updateTimerManager.Update += _updateTimerManager_Update;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _updateTimerManager.StartTimer();
        }

        public void RegisterTimerUpdater(ITimerUpdater updater)
        {
            _updateTimerManager.RegisterTimerUpdater(updater);
        }

        public void UnregisterTimerUpdater(ITimerUpdater updater)
        {
            _updateTimerManager.UnregisterTimerUpdater(updater);
        }

        private void _updateTimerManager_Update(object sender, UpdateTimerManagerUpdateEventArgs e)
        {
            foreach (var updater in e.Updaters)
            {
                // Elements that have left this view's visual tree are unregistered, so they stop
                // receiving ticks.
                if (!IsAncestorOf(updater.AttachedObject))
                {
                    _updateTimerManager.UnregisterTimerUpdater(updater);
                    continue;
                }

                // Only the Promotion1RemainingTime group is handled; other group names are passed
                // over.
                switch (updater.GroupName)
                {
                    case "Promotion1RemainingTime":
                        UpdatePromotion1RemainingTime(updater.AttachedObject);
                        break;
                }
            }
        }

        private void UpdatePromotion1RemainingTime(DependencyObject obj)
        {
            var textblock = obj as TextBlock;
            if (null == textblock)
            {
                return;
            }

            // UpdateTarget re-reads the bound source values on each tick, so the visibility and
            // the parameter text reflect current values. Objects that are not TextBlocks, and
            // TextBlocks without a Run parameter, are skipped.
            var visibilityExpression = BindingOperations.GetBindingExpression(textblock, VisibilityProperty);
            visibilityExpression?.UpdateTarget();

            var paramRun = Text.GetParameter0(textblock) as Run;
            if (null == paramRun)
            {
                return;
            }

            var paramExpression = BindingOperations.GetBindingExpression(paramRun, Run.TextProperty);
            paramExpression?.UpdateTarget();
        }

        public void Release()
        {
            _updateTimerManager.Dispose();
        }
    }
}
