using Newtonsoft.Json.Linq;
using MelraZo.Common.Common;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Modules.Deals.ViewModels;

namespace MelraZo.Modules.Deals.JsInteractions
{
    /// <summary>
    /// Provides Javasctipt access to the current web page.
    /// </summary>
    public interface IJsWebCurrentPage
    {
        /// <summary>
        /// Gets or sets the IsBusy flag.
        /// </summary>
        bool IsBusy { get; set; }

        /// <summary>
        /// Disables the second navigation.
        /// </summary>
        void DisableSecondNavigation();

        /// <summary>
        /// Enables the second navigation.
        /// </summary>
        void EnableSecondNavigation();
    }
}
