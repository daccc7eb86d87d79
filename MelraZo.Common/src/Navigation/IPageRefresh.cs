/*
 * Contract for refreshable pages, with a flag named IsReloadForRefresh next to Refresh.
 */
namespace MelraZo.Common.Navigation
{
    public interface IPageRefresh
    {
        bool IsReloadForRefresh { get; }

        void Refresh();
    }
}
