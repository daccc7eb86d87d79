/*
 * Shared base for the app's Prism content loaders, adding behaviour on top of
 * RegionNavigationContentLoader. Contracts are cut down to the last '/'-separated segment of the
 * navigation target. Existing region views are matched by type name, full type name or export
 * contract. Newly created views get Initialize called on them and on their DataContext. The static
 * IsCacheItem and DisposeItem helpers let derived loaders decide whether a view is kept, and
 * release a view and its DataContext through IRelease.
 */
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using MelraZo.Common.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
namespace MelraZo.Common.Navigation
{
    public class MelraZoRegionNavigationContentLoaderBase : RegionNavigationContentLoader, IRegionNavigationContentLoader
    {
        #region Constructors

        public MelraZoRegionNavigationContentLoaderBase(IServiceLocator serviceLocator)
            : base(serviceLocator)
        {
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// True when the item itself, or a FrameworkElement's DataContext, is an IPageCache with
        /// IsCache set. Any other object, including null, gives false.
        /// </summary>
        protected static bool IsCacheItem(object item)
        {
            if ((item is IPageCache && (item as IPageCache).IsCache) ||
                (item is FrameworkElement && (item as FrameworkElement).DataContext is IPageCache && ((item as FrameworkElement).DataContext as IPageCache).IsCache)
                )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Release is called on the item and on its DataContext wherever each implements IRelease.
        /// Objects implementing neither are left alone, and null does nothing.
        /// </summary>
        protected static void DisposeItem(object item)
        {
            if (item is IRelease)
            {
                (item as IRelease).Release();
            }
            if (item is FrameworkElement && (item as FrameworkElement).DataContext is IRelease)
            {
                ((item as FrameworkElement).DataContext as IRelease).Release();
            }
        }

        /// <summary>
        /// Initialize runs on the view and separately on its DataContext, so both are called when
        /// both implement IPageLifetime. The DataContext is read right after creation, so it must
        /// already be set to be initialized.
        /// </summary>
        protected override object CreateNewRegionItem(string candidateTargetContract)
        {
            var v = base.CreateNewRegionItem(candidateTargetContract);
            if (v is IPageLifetime)
            {
                (v as IPageLifetime).Initialize();
            }
            if (v is FrameworkElement && (v as FrameworkElement).DataContext is IPageLifetime)
            {
                ((v as FrameworkElement).DataContext as IPageLifetime).Initialize();
            }
            return v;
        }

        /// <summary>
        /// Throws for a null or empty contract. Otherwise it returns the text after the last '/':
        /// 'Main/Orders/OrderList' gives 'OrderList', and a contract without '/' is returned
        /// unchanged.
        /// </summary>
        protected override string GetContractFromNavigationContext(NavigationContext navigationContext)
        {
            var c = base.GetContractFromNavigationContext(navigationContext);

            if (string.IsNullOrEmpty(c))
            {
                throw new Exception("contract is null or empty");
            }

            var r = c.Split('/');

            return r[r.Length - 1];
        }

        /// <summary>
        /// Views are matched first by short or full type name. Only views that fail that test are
        /// checked through the export attribute from IocService, matching on its contract name or
        /// on its contract type's short or full name. Views with no attribute and no type match are
        /// skipped, and the result may be empty.
        /// </summary>
        protected override IEnumerable<object> GetCandidatesFromRegion(IRegion region, string candidateNavigationContract)
        {
            if (region == null)
            {
                throw new ArgumentNullException("region");
            }

            var list = new List<object>();

            foreach (var v in region.Views)
            {
                if (v.GetType().Name == candidateNavigationContract || v.GetType().FullName == candidateNavigationContract)
                {
                    list.Add(v);
                }
                else
                {
                    var exportAttribute = IocService.GetExportAttribute(v);
                    if (exportAttribute != null)
                    {
                        if (exportAttribute.ContractName == candidateNavigationContract)
                        {
                            list.Add(v);
                        }
                        else
                        {
                            if (exportAttribute.ContractType != null)
                            {
                                if (exportAttribute.ContractType.Name == candidateNavigationContract || exportAttribute.ContractType.FullName == candidateNavigationContract)
                                {
                                    list.Add(v);
                                }
                            }
                        }
                    }
                }
            }

            return list;
        }

        #endregion
    }
}
