/*
 * Turns a JSON request naming a game and platform into a DealsOpenGameSourceEvent published
 * through EventService. Errors from parsing and from publishing are caught and logged, so none of
 * them reach the caller.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelraZo.Interfaces.Deals;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Deals.Events;

namespace MelraZo.Modules.Deals.JsInteractions
{
    public class JsEvents : IJsEvents
    {
        public void OpenGameSource(string args)
        {
            try
            {
                // 
                // Parse arguments
                // 
                string gameName = null;
                string platform = null;
                try
                {
                    var json = JObject.Parse(args);
                    gameName = json["gameName"].Value<string>();
                    platform = json["platform"].Value<string>();
                }
                catch (Exception exception)
                {
                    // The wrapper adds the raw args to the message and keeps the parse error as
                    // its inner exception for the outer log.
                    throw new Exception(string.Format("args format error, args={0}", args), exception);
                }

                // 
                // Publish event
                // 
                var e = new DealsOpenGameSourceArgs();
                e.GameName = gameName;
                e.Platform = platform;
                // Publishing happens only after both fields were read from the args.
                EventService.GetEvent<DealsOpenGameSourceEvent>().Publish(e);
            }
            catch (Exception exception)
            {
                LogService.Error(exception.ToString());
            }
        }
    }
}
