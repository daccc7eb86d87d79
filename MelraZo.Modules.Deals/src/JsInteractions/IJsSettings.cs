using Newtonsoft.Json.Linq;

namespace MelraZo.Modules.Deals.JsInteractions
{
    /// <summary>
    /// Provides Javasctipt access to deals settings.
    /// </summary>
    public interface IJsSettings
    {
        /// <summary>
        /// Gets or sets the current region.
        /// </summary>
        string CurrentRegion { get; set; }

        /// <summary>
        /// Gets or sets the current currency.
        /// </summary>
        string CurrentISOCurrencySymbol { get; set; }


    }
}
