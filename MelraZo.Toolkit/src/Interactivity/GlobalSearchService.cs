/*
 * Keeps two ordered lists of contract names. On each Create call it resolves every contract
 * through IocService into a new view and wraps it in a ContentControl host. Registering a contract
 * twice still yields one host, at the position of the first registration.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MelraZo.Common.Common;

namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// The modules register the contracts of their search card and search module views here; the
    /// global search makes one host per contract, in registration order, showing the view, whose
    /// view model (DataContext) or the view itself is the ISearchCard / ISearchModule.
    /// </summary>
    public static class GlobalSearchService
    {
        private static readonly List<string> _searchCardContracts = new List<string>();
        private static readonly List<string> _searchModuleContracts = new List<string>();

        public static void RegisterSearchCard(string contract)
        {
            // Contains is a linear scan. A duplicate is dropped, and the first registration keeps
            // its position.
            if (!_searchCardContracts.Contains(contract))
            {
                _searchCardContracts.Add(contract);
            }
        }

        public static void RegisterSearchModule(string contract)
        {
            if (!_searchModuleContracts.Contains(contract))
            {
                _searchModuleContracts.Add(contract);
            }
        }

        /// <summary>
        /// Each call builds new views, so two calls give two independent sets of hosts. The list is
        /// filled eagerly before it is returned.
        /// </summary>
        public static IEnumerable<ISearchCardHost> CreateSearchCards()
        {
            var hosts = new List<ISearchCardHost>();
            foreach (var contract in _searchCardContracts)
            {
                var view = IocService.GetInstance<object>(contract);
                // A view that neither is a search card nor has one as its DataContext gives a host
                // whose SearchCard is null.
                hosts.Add(new SearchCardHost(view, Find<ISearchCard>(view)));
            }
            return hosts;
        }

        public static IEnumerable<ISearchModuleHost> CreateSearchModules()
        {
            var hosts = new List<ISearchModuleHost>();
            foreach (var contract in _searchModuleContracts)
            {
                var view = IocService.GetInstance<object>(contract);
                hosts.Add(new SearchModuleHost(view, Find<ISearchModule>(view)));
            }
            return hosts;
        }

        private static T Find<T>(object view) where T : class
        {
            // The view itself wins over its DataContext. For example, a view implementing
            // ISearchCard with another ISearchCard as its view model yields the view. DataContext
            // is read once, at creation, so one set later is not seen.
            return view as T ?? (view as FrameworkElement)?.DataContext as T;
        }

        private class SearchCardHost : ContentControl, ISearchCardHost
        {
            public SearchCardHost(object view, ISearchCard searchCard)
            {
                Content = view;
                SearchCard = searchCard;
            }

            public ISearchCard SearchCard { get; private set; }
        }

        private class SearchModuleHost : ContentControl, ISearchModuleHost
        {
            public SearchModuleHost(object view, ISearchModule searchModule)
            {
                Content = view;
                SearchModule = searchModule;
            }

            public ISearchModule SearchModule { get; private set; }
        }
    }
}
