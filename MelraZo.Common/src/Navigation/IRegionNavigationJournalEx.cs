/*
 * Extends Prism's navigation journal with a refresh of the current page and the clearing of the
 * back or forward history.
 */
using Microsoft.Practices.Prism.Regions;

namespace MelraZo.Common.Navigation
{
    public interface IRegionNavigationJournalEx : IRegionNavigationJournal
    {
        bool CanRefresh { get; }

        /// <summary>
        /// Reload the current page
        /// </summary>
        void Refresh();

        void ClearBack();

        void ClearForward();
    }
}
