/*
 * Backs the settings dialog: a fixed list of navigation marks, each naming a page, and a selected
 * mark that navigates the "Settings" region to that page. Initialize picks the start page from a
 * SettingsNotification, falls back to Settings_General and then to the first mark, selects it and
 * navigates. Selection changes navigate only after Initialize has finished and before Release.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Regions;
using MelraZo.Common;
using MelraZo.Common.Navigation;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using MelraZo.Toolkit.Interactivity;
using System.Collections.ObjectModel;

namespace MelraZo.ViewModels
{
    /// <summary>
    /// Settings view model.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SettingsViewModel : DialogBase
    {
        #region Fields
        private IRegionManager _regionManager;
        /// <summary>
        /// Together with _isDisposed, gates navigation in the SelectedMark setter.
        /// </summary>
        private Boolean _isInitialized;
        private Boolean _isDisposed;
        #endregion Fields

        #region Marks
        /// <summary>
        /// The <see cref="Marks" /> property's name.
        /// </summary>
        public const string MarksPropertyName = "Marks";

        private ObservableCollection<NavigationMark> _marks = new ObservableCollection<NavigationMark>();

        /// <summary>
        /// Gets the Marks property.
        /// </summary>
        public ObservableCollection<NavigationMark> Marks
        {
            get
            {
                return _marks;
            }
        }


        /// <summary>
        /// The <see cref="SelectedMark" /> property's name.
        /// </summary>
        public const string SelectedMarkPropertyName = "SelectedMark";

        private NavigationMark _selectedMark = null;

        /// <summary>
        /// Sets and gets the SelectedMark property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public NavigationMark SelectedMark
        {
            get
            {
                return _selectedMark;
            }

            set
            {
                if (_selectedMark == value)
                {
                    return;
                }

                _selectedMark = value;
                OnPropertyChanged(SelectedMarkPropertyName);

                // send navigate command when is not disposed
                if (_isInitialized && !_isDisposed && value != null)
                {
                    _regionManager.RequestNavigate("Settings", value.PageName);
                }
            }
        }
        #endregion Marks

        #region .Ctor
        [ImportingConstructor]
        public SettingsViewModel(IRegionManager regionManager)
        {
            _regionManager = regionManager;
            // The first mark is the fallback when the requested page matches no mark.
            _marks.Add(new NavigationMark("Settings_General", "Settings_General"));
            _marks.Add(new NavigationMark("Deals", "Deals_Settings"));
            _marks.Add(new NavigationMark("Settings_Notifications", "Settings_Notification"));
            _marks.Add(new NavigationMark("Feedback", "Settings_Feedback"));
            _marks.Add(new NavigationMark("About", "Settings_About"));
        }
        #endregion .Ctor
        #region DialogBase
        public override void Initialize()
        {
            base.Initialize();

            // set default page according to notification
            String defaultPageName = null;
            SettingsNotification notification = Notification as SettingsNotification;
            if (null != notification)
            {
                defaultPageName = notification.DefaultPage;
            }

            // overwrite default page
            if (null == defaultPageName)
            {
                defaultPageName = "Settings_General";
            }

            // Example: a DefaultPage naming no mark's PageName falls back to _marks[0].
            NavigationMark marks = _marks.FirstOrDefault(p => p.PageName == defaultPageName);
            if (null == marks)
            {
                marks = _marks[0];
            }

            // invoke request navigate
            SelectedMark = marks;
            // _isInitialized is still false, so the SelectedMark assignment above did not
            // navigate; this single explicit request does.
            _regionManager.RequestNavigate("Settings", marks.PageName);

            _isInitialized = true;
        }

        public override void Release()
        {
            base.Release();

            // From here on, selection changes no longer navigate the region.
            _isDisposed = true;
        }
        #endregion DialogBase
    }
}
