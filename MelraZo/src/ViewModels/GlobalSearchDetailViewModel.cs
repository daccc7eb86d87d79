/*
 * Runs one search key through every search module that GlobalSearchService creates and exposes
 * their combined state to the page. Initialize builds the module list, collapses each host that is
 * a FrameworkElement and subscribes to each module's start and completion events. OnNavigatedTo
 * then reads the "Key" navigation parameter once and calls Search. Each module's events toggle its
 * host's visibility and raise change notifications for ResultCount and IsSearching, which are
 * computed on every read and have no backing fields. Release reverses Initialize by unsubscribing,
 * releasing each module and emptying the list.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using MelraZo.Common.Common;
using MelraZo.Common.Navigation;
using MelraZo.Toolkit.Interactivity;

namespace MelraZo.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GlobalSearchDetailViewModel : PageBase
    {
        /// <summary>
        /// Set on the first OnNavigatedTo and never reset in this class, so later navigations to
        /// the same instance neither change Key nor search again.
        /// </summary>
        private bool _isInitialized;

        public GlobalSearchDetailViewModel()
        {
        }

        public override bool IsCache { get { return true; } }

        #region Properties
        public const string ModulesPropertyName = "Modules";
        private ObservableCollection<ISearchModuleHost> _modules = new ObservableCollection<ISearchModuleHost>();
        public ObservableCollection<ISearchModuleHost> Modules
        {
            get { return _modules; }
        }

        public const string IsSearchingPropertyName = "IsSearching";
        public bool IsSearching
        {
            get
            {
                // True as soon as any module with a non-null SearchModule is still searching;
                // false for an empty list.
                foreach (var moduleHost in _modules)
                {
                    var moduleCard = moduleHost.SearchModule;
                    if (moduleCard != null && moduleCard.IsSearching)
                    {
                        return true;
                    }
                }
                return false;
            }
        } 
        
        public const string KeyPropertyName = "Key";
        private string _key;
        public string Key
        {
            get { return _key; }
            set
            {
                if (_key != value)
                {
                    _key = value;
                    OnPropertyChanged(KeyPropertyName);
                }
            }
        }

        public const string ResultCountPropertyName = "ResultCount";
        public int ResultCount
        {
            get
            {
                // Sums the results of modules that have a search module; modules with 3, 0 and 5
                // results give 8, and an empty list gives 0.
                var count = 0;
                foreach (var moduleHost in _modules)
                {
                    var moduleCard = moduleHost.SearchModule;
                    if (moduleCard != null)
                    {
                        count += moduleCard.ResultCount;
                    }
                }
                return count;
            }
        }
        #endregion

        #region Override
        public override void Initialize()
        {
            base.Initialize();
            foreach (var moduleHost in GlobalSearchService.CreateSearchModules())
            {
                var moduleCard = moduleHost.SearchModule;
                if (moduleCard != null)
                {
                    // Both handlers find the sender's host by scanning _modules, so they act only
                    // for modules kept in this list.
                    moduleCard.SearchStarted += InnerModule_SearchStarted;
                    moduleCard.SearchCompleted += InnerModule_SearchCompleted;
                }
                // Hosts start collapsed and become visible only after their module completes a
                // search with results.
                if (moduleHost is System.Windows.FrameworkElement)
                {
                    (moduleHost as System.Windows.FrameworkElement).Visibility = System.Windows.Visibility.Collapsed;
                }
                _modules.Add(moduleHost);
            }
        }

        public override void Release()
        {
            base.Release();
            foreach (var moduleHost in _modules)
            {
                var moduleCard = moduleHost.SearchModule;
                if (moduleCard != null)
                {
                    // Unsubscribing before Release stops released modules from reaching this view
                    // model; after the Clear below, Search has nothing to call until Initialize
                    // runs again.
                    moduleCard.SearchStarted -= InnerModule_SearchStarted;
                    moduleCard.SearchCompleted -= InnerModule_SearchCompleted;
                    moduleCard.Release();
                }
            }
            _modules.Clear();
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            if (_isInitialized)
            {
                return;
            }
            _isInitialized = true;
            // A missing or non-string parameter yields null, and a null or empty key skips both
            // Key and Search, leaving the page without results.
            var key = navigationContext.Parameters[KeyPropertyName] as string;
            if (!string.IsNullOrEmpty(key))
            {
                Key = key;
                Search(key);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Passes the key through unchanged to every module. The popup sends it already trimmed.
        /// </summary>
        public void Search(string key)
        {
            // Modules without a SearchModule are skipped; before Initialize or after Release the
            // list is empty and nothing is searched.
            foreach (var moduleHost in _modules)
            {
                var moduleCard = moduleHost.SearchModule;
                if (moduleCard != null)
                {
                    moduleCard.Search(key);
                }
            }
        }
        #endregion

        #region Event Handlers
        private void InnerModule_SearchCompleted(object sender, System.EventArgs e)
        {
            var moduleCard = sender as ISearchModule;
            var moduleHost = GetHostFromSearchModule(moduleCard) as System.Windows.FrameworkElement;
            // A module that finishes with no results stays collapsed because SearchStarted
            // collapsed its host; both notifications are raised either way so bindings reread the
            // summed count and the searching flag.
            if (moduleCard.ResultCount > 0 && moduleHost != null)
            {
                moduleHost.Visibility = System.Windows.Visibility.Visible;
            }
            OnPropertyChanged(ResultCountPropertyName);
            OnPropertyChanged(IsSearchingPropertyName);
        }

        private void InnerModule_SearchStarted(object sender, System.EventArgs e)
        {
            var moduleCard = sender as ISearchModule;
            var moduleHost = GetHostFromSearchModule(moduleCard) as System.Windows.FrameworkElement;
            if (moduleHost != null)
            {
                // Collapsing on start hides the previous key's results until this module
                // completes.
                moduleHost.Visibility = System.Windows.Visibility.Collapsed;
            }
            OnPropertyChanged(ResultCountPropertyName);
            OnPropertyChanged(IsSearchingPropertyName);
        }

        private ISearchModuleHost GetHostFromSearchModule(ISearchModule module)
        {
            foreach (var moduleViewModel in _modules)
            {
                // Matches the search module by reference; returns null for a sender not in the
                // list, and the handlers then leave visibility unchanged.
                if (moduleViewModel.SearchModule == module)
                {
                    return moduleViewModel;
                }
            }
            return null;
        }
        #endregion
    }
}
