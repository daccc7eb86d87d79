using System.Linq;

namespace MelraZo.Modules.Deals.ViewModels
{
    /// <summary>
	/// This enum defines the initialization stateds of the SettingsViewModel.
	/// </summary>
	public enum SettingsViewModelInitializationStatuses
    {
        /// <summary>
        /// Initializing status shows the SettingsViewModelState is doing InitializeAsync right now. 
        /// </summary>
        Initializing = 0,

        /// <summary>
        /// Initialized status means SettingsViewModelState has finised InitializeAsync sucessfully.
        /// </summary>
        Initialized = 1,

        /// <summary>
        /// InitializeFailed status means SettingsViewModelState has finised InitializeAsync unsuccessfully,
        /// it maybe caused by exceptions from the dependent services.
        /// </summary>
        InitializeFailed = 2,

        /// <summary>
        /// ServiceInitializeFailed status means SettingsViewModelState can not get the service instance from the ServiceLocator.
        /// </summary>
        ServiceInitializeFailed = 3
    }
}
