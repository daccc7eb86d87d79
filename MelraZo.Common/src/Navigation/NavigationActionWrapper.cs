/*
 * Nullable action holder; null means no action was recorded.
 */
namespace MelraZo.Common.Navigation
{
    public class NavigationActionWrapper
    {
        #region Properties

        public NavigationActions? NavigationAction { get; set; }

        #endregion
    }
}
