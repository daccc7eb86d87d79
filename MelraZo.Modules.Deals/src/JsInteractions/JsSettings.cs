/*
 * Exposes the deals region and currency to script callers. The getters read the deals service's
 * current user settings and fall back to fixed defaults. The setters log the requested value and
 * pass it to the service.
 */
using System;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Common.Logging;
using MelraZo.Common.Common;

namespace MelraZo.Modules.Deals.JsInteractions
{
    public class JsSettings:IJsSettings
    {
        private IDealsService _dealsService;

        public JsSettings()
        {
            // Resolved once here and shared by all four property accessors.
            _dealsService = IocService.GetInstance<IDealsService>();
        }

        public string CurrentRegion
        {
            get
            {
                var settings = _dealsService.CurrentUserSettings;
                // Falls back to "US" when there are no settings or the region is null or empty.
                if (settings != null && !string.IsNullOrEmpty(settings.Region))
                    return settings.Region;
                return "US";
            }
            set
            {
                LogService.Info(string.Format("Js set deals region={0}", value));
                // Failures from the service are logged and swallowed, so the script caller sees no
                // exception.
                try
                {
                    _dealsService.SetCurrentRegion(value);
                }
                catch (Exception ex)
                {
                    LogService.Error(ex.ToString());
                }
            }
        }

        public string CurrentISOCurrencySymbol
        {
            get
            {
                var settings = _dealsService.CurrentUserSettings;
                // Same fallback rule as the region, with "USD" as the default.
                if (settings != null && !string.IsNullOrEmpty(settings.ISOCurrencySymbol))
                    return settings.ISOCurrencySymbol;
                return "USD";
            }
            set
            {
                LogService.Info(string.Format("Js set deals currency={0}", value));
                try
                {
                    _dealsService.SetCurrentCurrency(value);
                }
                catch (Exception ex)
                {
                    LogService.Error(ex.ToString());
                }
            }
        }

    }
}
