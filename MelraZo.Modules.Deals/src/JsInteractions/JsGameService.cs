/*
 * Lets page script list the games found in the cached deals data and start a game by id or name.
 * The game and deals services come from IocService in the constructor, and the dispatcher is that
 * of the constructing thread. GetPtPGameIDs crosses the cached entries' id lists with the games
 * GetGames returns. Launch queues the start on the dispatcher. Both methods log failures instead
 * of throwing.
 */
using Newtonsoft.Json.Linq;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Interfaces.Games.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace MelraZo.Modules.Deals.JsInteractions
{
    public class JsGameService : IJsGameService
    {
        private Dispatcher _uiDispatcher;
        private IGamesService _gameService;
        private IDealsService _dealsService;

        public JsGameService()
        {
            _gameService = IocService.GetInstance<IGamesService>();
            _dealsService = IocService.GetInstance<IDealsService>();
            // Dispatcher.CurrentDispatcher belongs to the calling thread, so this object must be
            // built on the thread that is to run launches.
            _uiDispatcher = Dispatcher.CurrentDispatcher;
        }

        public string GetPtPGameIDs()
        {

            try
            {
                var gameIDs = new List<string>();
                // With no cache or no entries, no lookup happens and the result is an empty
                // string.
                var ptpInfo = _dealsService.GetPtPInfoLocalCache();
                if (ptpInfo != null && ptpInfo.SupportedGameEntries != null && ptpInfo.SupportedGameEntries.Count > 0)
                {
                    var allIds = new List<Guid>();
                    foreach (var item in ptpInfo.SupportedGameEntries)
                    {
                        if (item.GMSIDEx != null)
                        {
                            allIds.AddRange(item.GMSIDEx);
                        }
                    }  
                    // Output follows GetGames order, one id per matching game, in lowercase
                    // hyphenated "D" form; ids listed twice in entries are not repeated.
                    gameIDs = _gameService.GetGames().Where(g => allIds.Contains(g.ID.GameGUID)).Select(g => g.ID.GameGUID.ToString("D")).ToList();
                }
                // For example, two matches give "id1,id2".
                var idStr = string.Join(",",gameIDs);

                LogService.Info($@"Return:{idStr}");
                return idStr;
            }
            catch (Exception ex)
            {
                LogService.Warn($@"GetPtPGameIDs failed:{ex}");
                // Null, unlike the empty string, marks a failure.
                return null;
            }
        }

        public void Launch(string args)
        {
            try
            {
                JObject obj = JObject.Parse(args);
                string name = null;
                Guid entryId = Guid.Empty;
                JToken token;
                // Keys match case-insensitively, so "Name" or "ID" are read too.
                if (obj.TryGetValue("name", StringComparison.OrdinalIgnoreCase, out token))
                {
                    name = token.ToText();
                }
                if (obj.TryGetValue("id", StringComparison.OrdinalIgnoreCase, out token))
                {
                    // An unparseable id leaves entryId at Guid.Empty, so the name is used instead.
                    Guid.TryParse(token.ToText(), out entryId);
                }
                // When both keys are valid, the id wins.
                if (entryId != Guid.Empty)
                {
                    LogService.Info($@"Launch game by id:{entryId}");
                    _uiDispatcher.BeginInvoke(new Action(() =>
                    {
                        // This runs later on the dispatcher thread, outside this try block, so its
                        // errors are not logged here.
                        _gameService.LaunchGame(entryId);
                    }));
                }
                else if(!string.IsNullOrEmpty(name))
                {
                    LogService.Info($@"Launch game by name:{name}");
                    _uiDispatcher.BeginInvoke(new Action(() =>
                    {
                        _gameService.LaunchGame(name);
                    }));
                }
                else
                {
                    LogService.Warn("Launch failed, No name and id.");
                }
            }
            catch (Exception e)
            {
                LogService.Error($@"Launch failed.
{e.ToString()}");

            }
        }
    }
}
