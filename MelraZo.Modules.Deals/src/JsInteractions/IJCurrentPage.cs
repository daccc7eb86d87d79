using Newtonsoft.Json.Linq;
using MelraZo.Common.Common;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Modules.Deals.ViewModels;

namespace MelraZo.Modules.Deals.JsInteractions
{
    /// <summary>
    /// Provides Javasctipt access to current page.
    /// </summary>
    public interface IJCurrentPage
    {
        /// <summary>
        /// Gets or sets IsBusy flag.
        /// </summary>
        bool IsBusy { get; set; }
    }
}
