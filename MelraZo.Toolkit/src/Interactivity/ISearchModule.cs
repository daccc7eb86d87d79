using System;
using MelraZo.Common.Common;

namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// A module's section of the global search detail page.
    /// </summary>
    public interface ISearchModule : IRelease
    {
        bool IsSearching { get; }

        int ResultCount { get; }

        event EventHandler SearchStarted;

        event EventHandler SearchCompleted;

        void Search(string key);
    }
}
