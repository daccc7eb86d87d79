/*
 * Contract for pages that report through IsCache whether they are cached.
 */
namespace MelraZo.Common.Navigation
{
    public interface IPageCache
    {
        bool IsCache { get; }
    }
}
