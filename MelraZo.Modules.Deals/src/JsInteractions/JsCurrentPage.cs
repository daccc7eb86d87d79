/*
 * Bridges page-script calls to the host page. IsBusy passes through to the wrapped page object,
 * while Navigate and ExecuteCommand parse a JSON argument into enum values and publish them as
 * application events for other subscribers to handle. Every empty, malformed or unrecognised
 * argument is logged as a warning and dropped without publishing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Deals.Events;
using MelraZo.Modules.Deals.Controls;
using MelraZo.Toolkit;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelraZo.Modules.Deals.JsInteractions
{
    public class JsCurrentPage : IJsWebCurrentPage
    {
        private IJCurrentPage _innerPage;

        public JsCurrentPage(IJCurrentPage innerPage)
        {
            _innerPage = innerPage;
        }

        /// <summary>
        /// Reads and writes go straight to the wrapped page, so this object holds no busy state of
        /// its own.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _innerPage.IsBusy;
            }
            set
            {
                _innerPage.IsBusy = value;
            }
        }

        /// <summary>
        /// Expects a JSON object whose from and to values both name DealsWebPageNames members.
        /// </summary>
        public void Navigate(string args)
        {
            if(string.IsNullOrWhiteSpace(args) == true)
            {
                LogService.Warn("args is empty.");
                return;
            }

            DealsWebPageNames from;
            DealsWebPageNames to;
            try
            {
                JObject result = JObject.Parse(args);
                // Both names are parsed case-insensitively, so names differing only in letter case
                // match the same member. A failed parse returns before publishing, and so does any
                // exception while reading the JSON.
                if (Enum.TryParse(result["from"].ToText(), true, out from) == false)
                {
                    LogService.Warn(string.Format("Parse navigate request 'from' failed.\r\n{0}", args));

                    return;
                }
                if (Enum.TryParse(result["to"].ToText(), true, out to) == false)
                {
                    LogService.Warn(string.Format("Parse navigate request 'to' failed.\r\n{0}", args));

                    return;
                }
            }
            catch (Exception ex)
            {
                LogService.Warn(string.Format("Parse navigate request failed.\r\n{0}\r\n{1}", args, ex.ToString()));

                return;
            }

            // 发布请求打开页面的事件。
            EventService.GetEvent<DealsWebPageNavigateEvent>().Publish(new DealsWebPageNavigationRequest(from, to));
        }

        public void ExecuteCommand(string args)
        {
            if (string.IsNullOrWhiteSpace(args) == true)
            {
                LogService.Warn("args is empty.");
                return;
            }

            DealsWebPageCommandNames commandName;
            try
            {
                // Reads the command field and parses it case-insensitively into
                // DealsWebPageCommandNames. Any exception from parsing the JSON lands in the catch
                // below, so nothing is published.
                if (Enum.TryParse((JObject.Parse(args))["command"].ToText(), true, out commandName) == false)
                {
                    LogService.Warn(string.Format("Parse command name failed.\r\n{0}", args));

                    return;
                }
            }
            catch (Exception ex)
            {
                LogService.Warn(string.Format("Parse command name failed.\r\n{0}\r\n{1}", args, ex.ToString()));

                return;
            }

            // 发布请求执行命令的事件。
            EventService.GetEvent<DealsWebPageExecuteCommandEvent>().Publish(commandName);
        }

        public void DisableSecondNavigation()
        {
        }

        public void EnableSecondNavigation()
        {
        }
    }
}
