/*
 * Code-behind for the dashboard of a game that is not installed. It binds to
 * GameDashboardViewModel and hosts a deals info widget in a region given a unique name for each
 * instance. The widget is loaded once, as soon as the control is loaded and the view model has a
 * DealsGame, whichever happens last. Release removes the region; two click handlers open and close
 * the remove popup.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using MelraZo.Common.Navigation;
using Microsoft.Practices.Prism.Regions;
using MelraZo.Modules.Games.ViewModels;
using MelraZo.Common.Common;
using System.ComponentModel;

namespace MelraZo.Modules.Games.Views
{
    /// <summary>
    /// Dashboard screen for a game that is not installed
    /// </summary>
    [Export("Games_UninstalledGameDashboard")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class UninstalledGameDashboardView : UserControl, IRelease
    {
        private GameDashboardViewModel vm;

        /// <summary>
        /// Makes the widget load happen only once per view instance.
        /// </summary>
        private bool _isDealsInfoWidgetLoaded = false;
        private readonly string DealsInfoWidgetRegionName = "UninstalledGamesDashboard_DealsInfoWidget";

        private IRegionManager _regionManager;

        /// <summary>
        /// The Constructor, Inject viewmodel
        /// </summary>
        [ImportingConstructor]
        public UninstalledGameDashboardView(GameDashboardViewModel vm, IRegionManager regionManager)
        {
            InitializeComponent();

            DataContext = vm;
            this.vm = vm;
            _regionManager = regionManager;

            vm.PropertyChanged += Vm_PropertyChanged;

            // Appending the current ticks gives each instance its own region name, so two views
            // alive at once do not register the same name.
            DealsInfoWidgetRegionName = DealsInfoWidgetRegionName + DateTime.Now.Ticks;
            RegionManager.SetRegionName(DealsInfoWidget, DealsInfoWidgetRegionName);
            RegionManager.UpdateRegions();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadDealsGameInfoWidget();
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(vm.DealsGame))
            {
                LoadDealsGameInfoWidget();
            }
        }


        private void LoadDealsGameInfoWidget()
        {
            // Both Loaded and the DealsGame property change call this method, so whichever comes
            // second performs the load.
            if (!IsLoaded || _isDealsInfoWidgetLoaded) return;

            if (vm.DealsGame == null) return;

            _isDealsInfoWidgetLoaded = true;

            // The widget receives IsInstalledGame set to false and the game's ID as navigation
            // parameters.
            var gridParam = new NavigationParameters();
            gridParam.Add("IsInstalledGame", false);
            gridParam.Add("DealsGameID", vm.DealsGame.ID);
            NavigationService.SetWidget(DealsInfoWidgetRegionName, "Deals_GameInfoWidget", gridParam);

        }


        public void Release()
        {
            // Removes the per-instance region so its name does not stay registered in the region
            // manager.
            _regionManager.Regions.Remove(DealsInfoWidgetRegionName);
        }


        private void btnRemoveConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Confirming only closes the popup.
            rzPopupRemoveStreamingAccount.IsOpen = false;
        }

        private void btnRemoveGame_Click(object sender, RoutedEventArgs e)
        {
            rzPopupRemoveStreamingAccount.IsOpen = true;
        }
    }
}
