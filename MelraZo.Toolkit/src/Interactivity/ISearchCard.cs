using System;
using MelraZo.Common.Common;

namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// A module's card in the global search popup: it searches a key, keeps its results and a
    /// keyboard selection among them.
    /// </summary>
    public interface ISearchCard : IRelease
    {
        bool IsSearching { get; }

        int ResultCount { get; }

        /// <summary>-1 when nothing is selected.</summary>
        int SelectedIndex { get; set; }

        /// <summary>Set by the popup: closes it, e.g. after a result was opened.</summary>
        Action CloseInteraction { get; set; }

        event EventHandler SearchStarted;

        event EventHandler SearchCompleted;

        void Search(string key);

        void SelectNext();

        void SelectPrevious();

        void SelectLast();

        void ClearSelection();

        void ExecuteCurrentSelection();
    }
}
