/*
 * Loads content for ordinary regions. It reuses an existing view of the region when the view's
 * type or export contract matches the last segment of the navigation target and it accepts the
 * navigation. Otherwise it creates and initializes a new view and adds it to the region. It also
 * hooks the region's view collection so that removed views are released.
 */
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace MelraZo.Common.Navigation
{
    public class NormalRegionNavigationContentLoader : MelraZoRegionNavigationContentLoaderBase, IRegionNavigationContentLoader
    {
        public NormalRegionNavigationContentLoader(IServiceLocator serviceLocator)
            : base(serviceLocator)
        { }

        public new object LoadContent(IRegion region, NavigationContext navigationContext)
        {
            if (region == null)
            {
                throw new ArgumentNullException("region");
            }
            if (navigationContext == null)
            {
                throw new ArgumentNullException("navigationContext");
            }
            var candidateTargetContract = this.GetContractFromNavigationContext(navigationContext);
            // A candidate passes when neither it nor its DataContext implements INavigationAware,
            // or when each one that does returns true from IsNavigationTarget. The first passing
            // candidate wins.
            var view = (from v in this.GetCandidatesFromRegion(region, candidateTargetContract)
                        where
                            (!(v is INavigationAware) || (v as INavigationAware).IsNavigationTarget(navigationContext)) &&
                            (!(v is FrameworkElement) ||
                            (
                                !(((FrameworkElement)v).DataContext is INavigationAware) ||
                                (((FrameworkElement)v).DataContext as INavigationAware).IsNavigationTarget(navigationContext)
                            ))
                        select v).FirstOrDefault();
            // A reused view came from the region's own views, so it is returned without being
            // added again.
            if (view != null)
            {
                return view;
            }

            view = this.CreateNewRegionItem(candidateTargetContract);
            NotifyCollectionChangedEventHandler handler = null;
            // On removal from the region, each removed view and its DataContext are released
            // through DisposeItem.
            handler = delegate (object s, NotifyCollectionChangedEventArgs e)
            {
                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    foreach (object item in e.OldItems)
                    {
                        DisposeItem(item);
                    }
                }
            };
            region.Views.CollectionChanged -= handler;
            region.Views.CollectionChanged += handler;

            region.Add(view);

            return view;
        }
    }
}
