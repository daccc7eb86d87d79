/*
 * Loads content for the main region while keeping a three-slot history of views that follows back
 * and forward navigation. LoadContent reads the target contract and the NavigationActions value
 * stored in the navigation parameters. It then either reuses a neighbouring cached view or creates
 * a new one through the base class, updates the slot window and the current index, and adds the
 * view to the region. Views pushed out of the window are released through DisposeItem, and so are
 * current views not marked as cache items. The index and the slots are state shared across calls.
 */
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Windows;

namespace MelraZo.Common.Navigation
{
    public class MainRegionNavigationContentLoader : MelraZoRegionNavigationContentLoaderBase, IRegionNavigationContentLoader
    {
        #region Fields

        /// <summary>
        /// Slots before the current index hold back history and slots after it hold forward
        /// history. A null slot means its view was released. An index of -1 means nothing has been
        /// loaded yet.
        /// </summary>
        private object[] _itemCache = new object[3];
        private int _currentItemIndex = -1;

        #endregion

        #region Constructors

        public MainRegionNavigationContentLoader(IServiceLocator serviceLocator)
            : base(serviceLocator)
        { }

        #endregion

        #region IRegionNavigationContentLoader

        /// <summary>
        /// Declared new, but the interface is listed again on the class, so calls through
        /// IRegionNavigationContentLoader reach this method rather than the base one.
        /// </summary>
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
            var navigationAction = navigationContext.GetNavigationAction();

            object view;
            if (navigationAction == NavigationActions.Back)
            {
                // Back reuses the previous slot's view when it survived. Otherwise a fresh view is
                // built and placed before the current slot.
                if (_currentItemIndex > 0 && _itemCache[_currentItemIndex - 1] != null)
                {
                    view = _itemCache[_currentItemIndex - 1];
                    this.RemoveCurrentItemIfNotCache();
                    _currentItemIndex--;
                }
                else
                {
                    view = this.CreateNewRegionItem(candidateTargetContract);
                    this.RemoveCurrentItemIfNotCache();
                    this.InsertBeforeCurrentItem(view);
                }
            }
            else if (navigationAction == NavigationActions.Forward)
            {
                // Forward mirrors Back, looking at the slot after the current one.
                if (_currentItemIndex < _itemCache.Length - 1 && _itemCache[_currentItemIndex + 1] != null)
                {
                    view = _itemCache[_currentItemIndex + 1];
                    this.RemoveCurrentItemIfNotCache();
                    _currentItemIndex++;
                }
                else
                {
                    view = this.CreateNewRegionItem(candidateTargetContract);
                    this.RemoveCurrentItemIfNotCache();
                    this.InsertAfterCurrentItem(view);
                }
            }
            else if (navigationAction == NavigationActions.Refresh)
            {
                // Refresh always rebuilds the view, and ReplaceCurrentItem releases the old one
                // even when it is marked for caching.
                view = this.CreateNewRegionItem(candidateTargetContract);
                this.ReplaceCurrentItem(view);
            }
            else
            {
                // A new navigation drops forward history. For example, with slots [A,B,C] at index
                // 1: C is released, B is released unless it is cached, and the new view D lands in
                // slot 2, leaving the index at 2.
                view = this.CreateNewRegionItem(candidateTargetContract);
                this.RemoveForwardItems();
                this.RemoveCurrentItemIfNotCache();
                this.InsertAfterCurrentItem(view);
            }

            region.Add(view);

            return view;
        }

        private void InsertBeforeCurrentItem(object item)
        {
            // At the left edge the window shifts right, which releases the view in slot 2. The new
            // view takes slot 0 and the index stays 0.
            if (_currentItemIndex == 0)
            {
                this.MoveItems(1);
                _itemCache[_currentItemIndex] = item;
            }
            else
            {
                _itemCache[_currentItemIndex - 1] = item;
                _currentItemIndex--;
            }
        }

        private void InsertAfterCurrentItem(object item)
        {
            // At the right edge the window shifts left. For example, [A,B,C] at index 2 releases A
            // and becomes [B,C,null], then the new view fills slot 2 and the index stays 2.
            if (_currentItemIndex == _itemCache.Length - 1)
            {
                this.MoveItems(-1);
                _itemCache[_currentItemIndex] = item;
            }
            else
            {
                _itemCache[_currentItemIndex + 1] = item;
                _currentItemIndex++;
            }
        }

        private void ReplaceCurrentItem(object item)
        {
            // On the first load, slot 0 becomes current.
            if (_currentItemIndex < 0)
            {
                _currentItemIndex = 0;
                _itemCache[_currentItemIndex] = item;
                return;
            }

            object oldItem = _itemCache[_currentItemIndex];
            if (oldItem != null)
            {
                DisposeItem(oldItem);
            }
            _itemCache[_currentItemIndex] = item;
        }

        /// <summary>
        /// Shifts every slot by count positions. A negative count walks from the front and a
        /// positive count walks from the back, so each source is read before it is overwritten.
        /// Views shifted past either end are released, and the vacated slots end up null.
        /// </summary>
        private void MoveItems(int count)
        {
            if (count < 0)
            {
                for (int i = 0; i < _itemCache.Length; i++)
                {
                    int destIndex = i + count;
                    if (destIndex >= 0)
                    {
                        _itemCache[destIndex] = _itemCache[i];
                    }
                    else if (_itemCache[i] != null)
                    {
                        DisposeItem(_itemCache[i]);
                    }
                    _itemCache[i] = null;
                }
            }
            else if (count > 0)
            {
                for (int i = _itemCache.Length - 1; i >= 0; i--)
                {
                    int destIndex = i + count;
                    if (destIndex < _itemCache.Length)
                    {
                        _itemCache[destIndex] = _itemCache[i];
                    }
                    else if (_itemCache[i] != null)
                    {
                        DisposeItem(_itemCache[i]);
                    }
                    _itemCache[i] = null;
                }
            }
        }

        /// <summary>
        /// A cached view stays in its slot so Back or Forward can reuse it. Any other view is
        /// released and its slot cleared, so a later Back or Forward onto it creates a new view.
        /// </summary>
        private void RemoveCurrentItemIfNotCache()
        {
            if (_currentItemIndex < 0)
            {
                return;
            }

            var item = _itemCache[_currentItemIndex];

            if (item != null)
            {
                if (!IsCacheItem(item))
                {
                    DisposeItem(item);
                    _itemCache[_currentItemIndex] = null;
                }
            }
        }

        private void RemoveForwardItems()
        {
            for (int i = _currentItemIndex + 1; i < _itemCache.Length; i++)
            {
                if (_itemCache[i] != null)
                {
                    DisposeItem(_itemCache[i]);
                    _itemCache[i] = null;
                }
            }
        }

        #endregion
    }
}
