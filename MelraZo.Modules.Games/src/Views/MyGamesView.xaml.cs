/*
 * Binds a games page to its view model. The importing constructor pulls three collection view
 * sources from the control's resources. It routes the all and installed sources through the view
 * model's SortFilter, gives uninstalled games a name sort, and passes the all and installed
 * sources to the view model. Loading restores the icon or list display mode and subscribes to
 * theme changes, and unloading unsubscribes. Radio buttons swap the containers and save the mode,
 * combo boxes re-sort or refilter, and clicking a tagged border runs the dashboard command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel.Composition;
using MelraZo.Modules.Games.ViewModels;
using System.Windows.Input;
using MelraZo.Common.Navigation;
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Common.Events;
using MelraZo.Common.Common;
using MelraZo.Toolkit.Interactivity;

namespace MelraZo.Modules.Games.Views
{
    /// <summary>
    /// Interaction logic for MyGamesView.
    /// </summary>
    [Export("Games_MyGames")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MyGamesView : UserControl, IPageRefresh
    {
        /// <summary>
        /// Stays null when only the parameterless constructor runs, so many handlers check it
        /// before use.
        /// </summary>
        private MyGamesViewModel vm;

        /// <summary>
        /// Taken from the control's resources in the importing constructor; null if that
        /// constructor never ran.
        /// </summary>
        private CollectionViewSource _allGameCVS;
        private CollectionViewSource _installedGameCVS;
        private CollectionViewSource _uninstalledGameCVS;

        /// <summary>
        /// Initializes a new instance of the MyGamesView class.
        /// </summary>
        public MyGamesView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the MyGamesView class.
        /// </summary>
        [ImportingConstructor]
        public MyGamesView(MyGamesViewModel vm) : this()
        {
            this.DataContext = vm;
            this.vm = vm;

            // Get and add events to the header CollectionViewSources.
            _allGameCVS = Resources["AllGamesCVS"] as CollectionViewSource;
            // The all and installed sources both filter through vm.SortFilter, so one predicate
            // governs both lists.
            _allGameCVS.Filter += _allGameCVS_Filter;
            _installedGameCVS = Resources["InstalledGamesCVS"] as CollectionViewSource;
            _installedGameCVS.Filter += _installedGameCVS_Filter;
            _uninstalledGameCVS = Resources["UninstalledGamesCVS"] as CollectionViewSource;
            // Ascending by name is the starting order, the same order the uninstalled combo box
            // gives for any index other than 1.
            _uninstalledGameCVS.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));

            // Set CollectionViewSource in ViewModel for the filter.
            vm.InstalledGamesCVS = _installedGameCVS;
            // Only these two sources reach the view model; the uninstalled source is sorted here
            // in the view.
            vm.AllGamesCVS = _allGameCVS;

            // Subscribing in Loaded and unsubscribing in Unloaded keeps the theme handler attached
            // only while the page is in the visual tree.
            Loaded += MyGamesView_Loaded;
            Unloaded += MyGamesView_Unloaded;

            // The add-game request opens the add-game dialog; its end calls the request back.
            vm.ShowAddGameRequest.Raised += (s, e) =>
                DialogService.Show(typeof(AddGameView), WindowStartupLocation.CenterOwner, (Models.AddGameNotification)e.Context, n => e.Callback());

        }

#region IPageRefresh Implementation

        public bool IsReloadForRefresh
        {
            get { return true; }
        }

        private void MyGamesView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribe theme change event (Green, Gray, Dark, and Light theme)
            EventService.GetEvent<ThemeChangedEvent>().Unsubscribe(OnThemeChanged);
        }

        private void MyGamesView_Loaded(object sender, RoutedEventArgs e)
        {
            if (vm != null)
            { 
                // check game list show mode.
                // 0 - icon; 1 - list
                if (!vm.GetGamesShowMode())
                {
                    rbtnListMode.IsChecked = true;
                }
            }

            // Subscribe theme change event (Green, Gray, Dark, and Light theme)
            EventService.GetEvent<ThemeChangedEvent>().Subscribe(OnThemeChanged);
        }

        private void OnThemeChanged(ThemeNames obj)
        {
            // Queues the check on this control's dispatcher, so it runs on the UI thread whatever
            // thread published the event.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // refresh the current page of navigation service.
                if (this == NavigationService.CurrentPage)
                {
                    NavigationService.Refresh();
                }
            }));
        }

#endregion

        /// <summary>
        /// Set viewmode UI and data to icon mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Guards against the event arriving before the named containers are assigned, such as
            // while the XAML is still loading.
            if (spIconContainer != null)
            {
                spIconContainer.Visibility = Visibility.Visible;
                lbListContainer.Visibility = Visibility.Collapsed;
            }
            if (vm != null)
            {
                // "0" is icon mode and "1" is list mode, matching the note in the Loaded handler.
                vm.SetGamesShowMode("0");
            }
        }

        /// <summary>
        /// Set viewmode UI and data to list mode 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            if (spIconContainer != null)
            {
                spIconContainer.Visibility = Visibility.Collapsed;
                lbListContainer.Visibility = Visibility.Visible;
            }
            if (vm != null)
            {
                vm.SetGamesShowMode("1");
            }
        }

        private void cmbAllGamesFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (vm != null)
            {
                // Passes the raw selected index; how an index maps to a filter is decided in the
                // view model.
                vm.SetSortFilter(cmbAllGamesFilter.SelectedIndex);
            }
        }

        /// <summary>
        /// Sort uninstalled games by name.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbUninstalledGamesFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_uninstalledGameCVS != null)
            {
                // Clearing first leaves at most one sort description, so repeated selections don't
                // stack sort keys.
                _uninstalledGameCVS.SortDescriptions.Clear();
                var cmb = sender as ComboBox;
                if (cmb != null)
                {
                    // Index 1 sorts Z first; any other index, including -1 with nothing selected,
                    // sorts A first. If the sender is not a ComboBox, the list is left unsorted.
                    if (cmb.SelectedIndex == 1)
                    {//Z First
                        _uninstalledGameCVS.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Descending));
                    }
                    else
                    {//A First
                        _uninstalledGameCVS.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));
                    }
                }
            }
        }

        private void _installedGameCVS_Filter(object sender, FilterEventArgs e)
        {
            if (vm != null)
            {
                e.Accepted = vm.SortFilter(e.Item);
            }
            else
            {
                // With no view model every item passes, so the list shows unfiltered.
                e.Accepted = true;
            }
        }

        private void _allGameCVS_Filter(object sender, FilterEventArgs e)
        {
            if (vm != null)
            {
                e.Accepted = vm.SortFilter(e.Item);
            }
            else
            {
                e.Accepted = true;
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var bd = sender as Border;
            // The border's Tag is the command parameter; borders without a tag are ignored, and
            // the command runs only if CanExecute allows it.
            if (bd != null && bd.Tag != null)
            {
                if (vm.ViewDashboardCommand.CanExecute(bd.Tag))
                {
                    vm.ViewDashboardCommand.Execute(bd.Tag);
                }
            }
        }

        #region IPageRefresh Methods
        /// <summary>
        /// Has no body, so calls through IPageRefresh change nothing on this view.
        /// </summary>
        public void Refresh()
        {           
        }
        #endregion
    }
}
