/*
 * Builds the web address for an all-games page from navigation parameters and hands it to the page
 * base class. On the first OnNavigatedTo, the optional Key and CategoryID parameters are stored.
 * The key is escaped by UrlEncode, and both values are appended as query arguments to the
 * configured AllGamesPath before PagePath is set and Refresh is called. IsNavigationTarget
 * compares later requests with the stored pair, so the region reuses an instance only for the same
 * key and category.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Deals.Interfaces;

namespace MelraZo.Modules.Deals.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AllGamesViewModel : PageBaseViewModel, INavigationAware, IRegionMemberLifetime
    {
        private string _key;
        private int _categoryID;
        /// <summary>
        /// Set by the first OnNavigatedTo, so later navigations to this instance keep the address
        /// already built.
        /// </summary>
        private bool _isInitialized;

        [ImportingConstructor]
        public AllGamesViewModel(IAccountService accountService, IDealsService dealsService, IIxtelinCenterService ixtelinCenterService)
            : base(accountService, dealsService, ixtelinCenterService)
        {
        }

        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            string key = navigationContext.Parameters["Key"] as string;
            object x = navigationContext.Parameters["CategoryID"];
            // A missing CategoryID counts as 0, the same default OnNavigatedTo stores, so a
            // request without a category matches an instance created without one; a value that is
            // not an int throws on the cast.
            int id = (x != null) ? (int)x : 0;

            return key == _key && id == _categoryID;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            if (_isInitialized)
            {
                return;
            }

            _isInitialized = true;

            _key = navigationContext.Parameters["Key"] as string;
            string path = Properties.Settings.Default.AllGamesPath;

            if (!string.IsNullOrEmpty(_key))
            {
                path = $"{path}?key={UrlEncode(_key)}";
            }

            object x = navigationContext.Parameters["CategoryID"];
            _categoryID = (x != null) ? (int)x : 0;

            // With key "rpg game" and category 5 the result is
            // AllGamesPath?key=rpg%20game&category=5, while with no key it is
            // AllGamesPath?category=5; the separator depends on whether a key was already added.
            if (_categoryID != 0)
            {
                if (string.IsNullOrEmpty(_key))
                {
                    path = $"{path}?category={_categoryID}";
                }
                else
                {
                    path = $"{path}&category={_categoryID}";
                }
            }

            PagePath = path;
            Refresh();
        }

        public override void Initialize()
        {
        }

        public static string UrlEncode(string s)
        {
            if (s == null)
            {
                throw new ArgumentNullException("input");
            }

            // Inputs of up to 32766 characters are escaped in one call, and longer ones are
            // escaped in pieces of at most that size and joined; for example, 70000 characters
            // become pieces of 32766, 32766 and 4468.
            if (s.Length <= 32766)
            {
                return System.Uri.EscapeDataString(s);
            }

            var result = new System.Text.StringBuilder(s.Length * 2);
            int index = 0;

            while (index < s.Length)
            {
                var length = Math.Min(s.Length - index, 32766);

                string substring = s.Substring(index, length);
                result.Append(System.Uri.EscapeDataString(substring));

                index += substring.Length;
            }

            return result.ToString();
        }
    }
}
