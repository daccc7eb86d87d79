/*
 * Page contract that pairs an Initialize step with Release.
 */
using MelraZo.Common.Common;

namespace MelraZo.Common.Navigation
{
    public interface IPageLifetime : IRelease
    {
        void Initialize();
    }
}
