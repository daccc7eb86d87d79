using Newtonsoft.Json.Linq;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Deals.Interfaces;

namespace MelraZo.Modules.Deals.JsInteractions
{
    /// <summary>
    /// Provides Javasctipt access to navigation.
    /// </summary>
    public interface IJsNavigationService
    {
        /// <summary>
        /// Navigates to a page.
        /// </summary>
        /// <param name="args">Json string representing navigation information.</param>
        void Navigate(string args);

        /// <summary>
        /// Navigates to a local page.
        /// </summary>
        /// <param name="args">Json string representing navigation information.</param>
        void LocalNavigate(string args);

        /// <summary>
        /// Refreshes the current page.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Goes back.
        /// </summary>
        void GoBack();

        /// <summary>
        /// Goes forward.
        /// </summary>
        void GoForward();
    }
}
