namespace MelraZo.ViewModels
{
    /// <summary>
    /// Lifecycle states of the general settings page, with explicit numeric values.
    /// </summary>
    public enum SettingsGeneralStatuses
    {
        /// <summary>
        /// Initializing
        /// </summary>
        Initializing = 0,

        /// <summary>
        /// Initialized
        /// </summary>
        Initialized = 1,

        /// <summary>
        /// Initialize failed
        /// </summary>
        InitializeFailed = 2,
    }
}
