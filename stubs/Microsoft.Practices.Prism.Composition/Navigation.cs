// Stands in for Prism 5 region navigation (Microsoft.Practices.Prism.Regions, Composition assembly); written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>Named values handed to the navigation target; filled from a query string and/or by Add.</summary>
    public class NavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public NavigationParameters()
        {
        }

        /// <summary>Parses "a=1&amp;b=2" (a leading '?' is allowed); values stay strings.</summary>
        public NavigationParameters(string query)
        {
            if (string.IsNullOrEmpty(query))
            {
                return;
            }
            foreach (string pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                string key = equals < 0 ? pair : pair.Substring(0, equals);
                string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
                Add(Uri.UnescapeDataString(key), Uri.UnescapeDataString(value));
            }
        }

        /// <summary>The first value under the key, or null when there is none.</summary>
        public object this[string key]
        {
            get
            {
                foreach (KeyValuePair<string, object> entry in _entries)
                {
                    if (string.Equals(entry.Key, key, StringComparison.Ordinal))
                    {
                        return entry.Value;
                    }
                }
                return null;
            }
        }

        public void Add(string key, object value)
        {
            _entries.Add(new KeyValuePair<string, object>(key, value));
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>One navigation request: the target URI and its parameters (query string plus the ones passed in).</summary>
    public class NavigationContext
    {
        /// <summary>
        /// This context holds no navigation service, unlike Prism's, which takes the region
        /// navigation service as its first argument and exposes it as NavigationService.
        /// </summary>
        public NavigationContext(Uri uri, NavigationParameters navigationParameters)
        {
            Uri = uri;
            Parameters = uri != null ? UriParsingHelper.ParseQuery(uri) : new NavigationParameters();
            if (navigationParameters != null)
            {
                foreach (KeyValuePair<string, object> entry in navigationParameters)
                {
                    Parameters.Add(entry.Key, entry.Value);
                }
            }
        }

        public Uri Uri { get; private set; }

        public NavigationParameters Parameters { get; private set; }
    }

    /// <summary>
    /// Unlike Prism's NavigationResult, results here carry no navigation context.
    /// </summary>
    public class NavigationResult
    {
        public NavigationResult(bool? result)
        {
            Result = result;
        }

        public NavigationResult(Exception error)
        {
            Error = error;
            Result = false;
        }

        public bool? Result { get; private set; }

        public Exception Error { get; private set; }
    }

    /// <summary>A view or view model that takes part in navigation.</summary>
    public interface INavigationAware
    {
        /// <summary>Whether this existing instance can serve the request (else a new one is created).</summary>
        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedTo(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    /// <summary>An active view or view model that may veto or delay leaving it.</summary>
    public interface IConfirmNavigationRequest : INavigationAware
    {
        void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback);
    }

    /// <summary>KeepAlive false: the view leaves the region once it is deactivated.</summary>
    public interface IRegionMemberLifetime
    {
        bool KeepAlive { get; }
    }

    public interface INavigateAsync
    {
        void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback);

        void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters);
    }

    public static class NavigationAsyncExtensions
    {
        public static void RequestNavigate(this INavigateAsync navigation, string target)
        {
            RequestNavigate(navigation, target, nr => { });
        }

        public static void RequestNavigate(this INavigateAsync navigation, string target, Action<NavigationResult> navigationCallback)
        {
            RequestNavigate(navigation, target, navigationCallback, null);
        }

        public static void RequestNavigate(this INavigateAsync navigation, string target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            navigation.RequestNavigate(new Uri(target, UriKind.RelativeOrAbsolute), navigationCallback, navigationParameters);
        }

        public static void RequestNavigate(this INavigateAsync navigation, Uri target)
        {
            navigation.RequestNavigate(target, nr => { });
        }

        public static void RequestNavigate(this INavigateAsync navigation, Uri target, NavigationParameters navigationParameters)
        {
            navigation.RequestNavigate(target, nr => { }, navigationParameters);
        }
    }

    public class RegionNavigationEventArgs : EventArgs
    {
        public RegionNavigationEventArgs(NavigationContext navigationContext)
        {
            if (navigationContext == null)
            {
                throw new ArgumentNullException("navigationContext");
            }
            NavigationContext = navigationContext;
        }

        public NavigationContext NavigationContext { get; private set; }

        public Uri Uri
        {
            get { return NavigationContext.Uri; }
        }
    }

    /// <summary>
    /// Unlike Prism's, these arguments carry no Error, so NavigationFailed listeners cannot see the
    /// exception handed to Fail.
    /// </summary>
    public class RegionNavigationFailedEventArgs : EventArgs
    {
        public RegionNavigationFailedEventArgs(NavigationContext navigationContext)
        {
            NavigationContext = navigationContext;
        }

        public NavigationContext NavigationContext { get; private set; }

        public Uri Uri
        {
            get { return NavigationContext == null ? null : NavigationContext.Uri; }
        }
    }

    public interface IRegionNavigationJournalEntry
    {
        Uri Uri { get; set; }

        NavigationParameters Parameters { get; set; }
    }

    public class RegionNavigationJournalEntry : IRegionNavigationJournalEntry
    {
        public Uri Uri { get; set; }

        public NavigationParameters Parameters { get; set; }
    }

    /// <summary>Back/forward history of one region's navigation service.</summary>
    public interface IRegionNavigationJournal
    {
        bool CanGoBack { get; }

        bool CanGoForward { get; }

        IRegionNavigationJournalEntry CurrentEntry { get; }

        INavigateAsync NavigationTarget { get; set; }

        void GoBack();

        void GoForward();

        void RecordNavigation(IRegionNavigationJournalEntry entry);

        void Clear();
    }

    /// <summary>Default journal, used when the container exports none.</summary>
    public class RegionNavigationJournal : IRegionNavigationJournal
    {
        private readonly Stack<IRegionNavigationJournalEntry> _back = new Stack<IRegionNavigationJournalEntry>();
        private readonly Stack<IRegionNavigationJournalEntry> _forward = new Stack<IRegionNavigationJournalEntry>();
        private bool _isNavigatingInternal;

        public INavigateAsync NavigationTarget { get; set; }

        public IRegionNavigationJournalEntry CurrentEntry { get; private set; }

        public bool CanGoBack
        {
            get { return _back.Count > 0; }
        }

        public bool CanGoForward
        {
            get { return _forward.Count > 0; }
        }

        public void GoBack()
        {
            if (CanGoBack)
            {
                IRegionNavigationJournalEntry entry = _back.Peek();
                Navigate(entry, () =>
                {
                    if (CurrentEntry != null)
                    {
                        _forward.Push(CurrentEntry);
                    }
                    _back.Pop();
                    CurrentEntry = entry;
                });
            }
        }

        public void GoForward()
        {
            if (CanGoForward)
            {
                IRegionNavigationJournalEntry entry = _forward.Peek();
                Navigate(entry, () =>
                {
                    if (CurrentEntry != null)
                    {
                        _back.Push(CurrentEntry);
                    }
                    _forward.Pop();
                    CurrentEntry = entry;
                });
            }
        }

        public void RecordNavigation(IRegionNavigationJournalEntry entry)
        {
            if (_isNavigatingInternal)
            {
                return;
            }
            if (CurrentEntry != null)
            {
                _back.Push(CurrentEntry);
            }
            _forward.Clear();
            CurrentEntry = entry;
        }

        public void Clear()
        {
            CurrentEntry = null;
            _back.Clear();
            _forward.Clear();
        }

        private void Navigate(IRegionNavigationJournalEntry entry, Action onSuccess)
        {
            _isNavigatingInternal = true;
            NavigationTarget.RequestNavigate(entry.Uri, result =>
            {
                _isNavigatingInternal = false;
                if (result.Result == true)
                {
                    onSuccess();
                }
            }, entry.Parameters);
        }
    }

    /// <summary>Finds or creates the view a navigation request names, and puts it in the region.</summary>
    public interface IRegionNavigationContentLoader
    {
        object LoadContent(IRegion region, NavigationContext navigationContext);
    }

    /// <summary>
    /// Default loader: the contract is the URI path; a view already in the region whose type name
    /// matches it and that accepts the request is reused, otherwise the service locator creates one
    /// under that contract name (MEF: [Export("Name")]) and it is added to the region.
    /// </summary>
    public class RegionNavigationContentLoader : IRegionNavigationContentLoader
    {
        private readonly IServiceLocator _serviceLocator;

        public RegionNavigationContentLoader(IServiceLocator serviceLocator)
        {
            _serviceLocator = serviceLocator;
        }

        public object LoadContent(IRegion region, NavigationContext navigationContext)
        {
            if (region == null)
            {
                throw new ArgumentNullException("region");
            }
            if (navigationContext == null)
            {
                throw new ArgumentNullException("navigationContext");
            }
            string contract = GetContractFromNavigationContext(navigationContext);
            object view = GetCandidatesFromRegion(region, contract)
                .FirstOrDefault(v => ViewModelHelper.All<INavigationAware>(v, n => n.IsNavigationTarget(navigationContext)));
            if (view != null)
            {
                return view;
            }
            view = CreateNewRegionItem(contract);
            region.Add(view);
            return view;
        }

        protected virtual object CreateNewRegionItem(string candidateTargetContract)
        {
            if (_serviceLocator == null)
            {
                throw new InvalidOperationException(string.Format("Cannot create navigation target '{0}': no service locator.", candidateTargetContract));
            }
            try
            {
                return _serviceLocator.GetInstance<object>(candidateTargetContract);
            }
            catch (ActivationException e)
            {
                throw new InvalidOperationException(string.Format("Cannot create navigation target '{0}'.", candidateTargetContract), e);
            }
        }

        protected virtual string GetContractFromNavigationContext(NavigationContext navigationContext)
        {
            if (navigationContext == null)
            {
                throw new ArgumentNullException("navigationContext");
            }
            return UriParsingHelper.GetAbsolutePath(navigationContext.Uri).TrimStart('/');
        }

        protected virtual IEnumerable<object> GetCandidatesFromRegion(IRegion region, string candidateNavigationContract)
        {
            if (region == null)
            {
                throw new ArgumentNullException("region");
            }
            return region.Views.Where(v => v.GetType().Name == candidateNavigationContract || v.GetType().FullName == candidateNavigationContract).ToList();
        }
    }

    public interface IRegionNavigationService : INavigateAsync
    {
        IRegion Region { get; set; }

        IRegionNavigationJournal Journal { get; }

        event EventHandler<RegionNavigationEventArgs> Navigating;

        event EventHandler<RegionNavigationEventArgs> Navigated;

        event EventHandler<RegionNavigationFailedEventArgs> NavigationFailed;
    }

    /// <summary>
    /// Navigates one region: asks the active views (and their view models) to confirm leaving,
    /// loads the target through the content loader, tells the old views they were left, activates
    /// the target, records it in the journal and tells it it was navigated to.
    /// </summary>
    public class RegionNavigationService : IRegionNavigationService
    {
        private readonly IRegionNavigationContentLoader _contentLoader;

        public RegionNavigationService(IServiceLocator serviceLocator, IRegionNavigationContentLoader regionNavigationContentLoader, IRegionNavigationJournal journal)
        {
            if (regionNavigationContentLoader == null)
            {
                throw new ArgumentNullException("regionNavigationContentLoader");
            }
            if (journal == null)
            {
                throw new ArgumentNullException("journal");
            }
            _contentLoader = regionNavigationContentLoader;
            Journal = journal;
            Journal.NavigationTarget = this;
        }

        public IRegion Region { get; set; }

        public IRegionNavigationJournal Journal { get; private set; }

        public event EventHandler<RegionNavigationEventArgs> Navigating;

        public event EventHandler<RegionNavigationEventArgs> Navigated;

        public event EventHandler<RegionNavigationFailedEventArgs> NavigationFailed;

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback)
        {
            RequestNavigate(target, navigationCallback, null);
        }

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
        {
            if (navigationCallback == null)
            {
                throw new ArgumentNullException("navigationCallback");
            }
            NavigationContext context = null;
            try
            {
                if (target == null)
                {
                    throw new ArgumentNullException("target");
                }
                if (Region == null)
                {
                    throw new InvalidOperationException("The navigation service has no region.");
                }
                context = new NavigationContext(target, navigationParameters);
                // Navigating is raised here, before any view is asked to confirm, so it fires even
                // for requests that are later vetoed or fail; Prism raises it only after the
                // target is loaded, just before activating it.
                RaiseEvent(Navigating, new RegionNavigationEventArgs(context));
                // The targets to ask: each active view, then its view model.
                List<IConfirmNavigationRequest> confirmers = new List<IConfirmNavigationRequest>();
                foreach (object view in Region.ActiveViews.ToArray())
                {
                    ViewModelHelper.ForEach<IConfirmNavigationRequest>(view, confirmers.Add);
                }
                Confirm(confirmers, 0, context, navigationCallback);
            }
            catch (Exception e)
            {
                // When the failure comes before the context exists (null target or no region),
                // this context has no URI; Prism's failure context keeps the target.
                Fail(context ?? new NavigationContext(null, navigationParameters), navigationCallback, e);
            }
        }

        private void Confirm(List<IConfirmNavigationRequest> confirmers, int index, NavigationContext context, Action<NavigationResult> navigationCallback)
        {
            if (index == confirmers.Count)
            {
                ExecuteNavigation(context, navigationCallback);
                return;
            }
            confirmers[index].ConfirmNavigationRequest(context, canNavigate =>
            {
                if (canNavigate)
                {
                    Confirm(confirmers, index + 1, context, navigationCallback);
                }
                else
                {
                    // A veto only reports false to the caller here; Prism goes through its failure
                    // path, which also raises NavigationFailed, and it also drops the answer when
                    // a newer request has started meanwhile, which this stub does not check.
                    navigationCallback(new NavigationResult(false));
                }
            });
        }

        private void ExecuteNavigation(NavigationContext context, Action<NavigationResult> navigationCallback)
        {
            try
            {
                // Active views are read again here, after confirmation, and may differ from those
                // that were asked; Prism uses one snapshot, taken when the request starts, for
                // both steps.
                foreach (object previous in Region.ActiveViews.ToArray())
                {
                    ViewModelHelper.ForEach<INavigationAware>(previous, n => n.OnNavigatedFrom(context));
                }
                object view = _contentLoader.LoadContent(Region, context);
                Region.Activate(view);
                // The journal entry is created directly here; Prism asks the service locator for
                // an IRegionNavigationJournalEntry.
                Journal.RecordNavigation(new RegionNavigationJournalEntry { Uri = context.Uri, Parameters = context.Parameters });
                ViewModelHelper.ForEach<INavigationAware>(view, n => n.OnNavigatedTo(context));
            }
            catch (Exception e)
            {
                Fail(context, navigationCallback, e);
                return;
            }
            // The callback and Navigated run outside the try, so an exception from them reaches
            // the caller; in Prism they run inside it and lead to the failure path.
            navigationCallback(new NavigationResult(true));
            RaiseEvent(Navigated, new RegionNavigationEventArgs(context));
        }

        private void Fail(NavigationContext context, Action<NavigationResult> navigationCallback, Exception error)
        {
            navigationCallback(new NavigationResult(error));
            EventHandler<RegionNavigationFailedEventArgs> handler = NavigationFailed;
            if (handler != null)
            {
                handler(this, new RegionNavigationFailedEventArgs(context));
            }
        }

        private void RaiseEvent(EventHandler<RegionNavigationEventArgs> handler, RegionNavigationEventArgs args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
