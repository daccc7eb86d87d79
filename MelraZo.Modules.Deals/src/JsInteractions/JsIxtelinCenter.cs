/*
 * Lets page script open a screen of the IxtelinCenter service. Open reads pageName from a JSON
 * argument, maps it to an IxtelinCenterPageNames member and awaits the service. A missing or
 * unknown name is logged as a warning, and any exception is logged as an error.
 */
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Model;
using System;
using MelraZo.Toolkit;
using Newtonsoft.Json.Linq;
namespace MelraZo.Modules.Deals.JsInteractions
{
    public class JsIxtelinCenter : IJsIxtelinCenter
    {
        private IIxtelinCenterService _ixtelinCenterService;

        public JsIxtelinCenter()
        {
            // The service is resolved once from the container here, so the container must already
            // hold a registration when this object is built.
            this._ixtelinCenterService = IocService.GetInstance<IIxtelinCenterService>();
        }

        /// <summary>
        /// Because this is async void, the try block is the only place errors are caught, including
        /// ones thrown by the awaited service call.
        /// </summary>
        public async void Open(string args)
        {
            try
            {
                JObject deserializedResult = JObject.Parse(args);
                JToken pageNameToken;
                if (deserializedResult.TryGetValue("pageName", out pageNameToken))
                {
                    IxtelinCenterPageNames result;
                    // The pageName must match an IxtelinCenterPageNames member exactly, since this
                    // overload is case-sensitive; otherwise only a warning is logged.
                    if (Enum.TryParse(pageNameToken.ToText(), out result))
                    {
                        await _ixtelinCenterService.OpenIxtelinCenter(result);
                    }
                    else
                    {
                        LogService.Warn(string.Format("pageName is invalid:{0}", pageNameToken.ToText()));
                    }
                }
                else
                {
                    LogService.Warn("pageName not exist.");
                }
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("Open failed.\r\n{0}", ex.ToString()));
            }
        }
    }
}
