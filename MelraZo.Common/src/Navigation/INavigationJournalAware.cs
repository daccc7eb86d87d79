namespace MelraZo.Common.Navigation
{
    public enum NavigationActions
    {
        /// <summary>
        /// Inititial navigation when we first launch the correct page
        /// </summary>
        New,
        /// <summary>
        /// When the user is using the <c>Navigation Back</c> command
        /// </summary>
        Back,
        /// <summary>
        /// When the user is using the <c>Navigation Forward</c> command
        /// </summary>
        Forward,
        /// <summary>
        /// When we are reloading a page
        /// </summary>
        Refresh,
    }

    /// <summary>
    /// Tells a page how it was reached, so it can decide whether to reload state on Back, Forward
    /// or Refresh.
    /// </summary>
    public interface INavigationJournalAware
    {
        NavigationActions NavigationAction { get; set; }
    }
}
