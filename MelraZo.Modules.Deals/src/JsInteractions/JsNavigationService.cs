/*
 * Lets script running in a hosted page drive the application's navigation. Each public entry point
 * takes a JSON string (or no arguments), parses and checks it, and logs failures instead of
 * returning them to the caller. The actual navigation, refresh and history moves are marshalled
 * onto the dispatcher captured at construction. LocalNavigate maps a page name to a handler; the
 * only one here builds a Game from the JSON and picks the installed or uninstalled dashboard view.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Regions;
using Newtonsoft.Json.Linq;
using MelraZo.Common;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Deals.Modes;
using MelraZo.Interfaces.Games.Interfaces;

namespace MelraZo.Modules.Deals.JsInteractions
{
    public class JsNavigationService : IJsNavigationService
    {
        private Dispatcher _dispatcher;
        private IGamesService _gamesService;
        private PageBase _page;

        public JsNavigationService(PageBase page)
        {
            // Captures the dispatcher of the constructing thread, so every later navigation runs
            // on that thread whatever thread the script call arrives on.
            _dispatcher = Dispatcher.CurrentDispatcher;
            // May yield null; NavigateToGames_GameDashboard then treats every game as not
            // installed.
            _gamesService = IocService.GetInstance<IGamesService>();
            // Kept only for Refresh; a null page turns Refresh into a no-op.
            _page = page;
        }

        /// <summary>
        /// Perform a navigation
        /// </summary>
        /// <param name="args">navigate format:
        /// {
        ///     "firstName":"first level name",
        ///     "secondName",:"second level name",
        ///     "url":"url"
        /// }</param>
        public async void Navigate(string args)
        {
            // Logged before parsing so that malformed payloads still leave a trace.
            LogService.Info(string.Format("Js navigate:{0}", args));

            try
            {
                string firstName = null;
                string secondName = null;
                string url = null;

                try
                {
                    dynamic parameters = JObject.Parse(args);
                    firstName = parameters.firstName;
                    secondName = parameters.secondName;
                    url = parameters.url;
                }
                catch (Exception exception)
                {
                    // Wraps parse errors with the raw args so the log shows the payload; the outer
                    // catch logs it.
                    throw new Exception(string.Format("args format error, args={0}", args), exception);
                }
                
                if (string.IsNullOrEmpty(url))
                {
                    throw new Exception("parameter url is empty");
                }
                
                // The two-level overload is used only when both names are non-empty; if either is
                // missing, the general overload below is used instead, e.g.
                // {"firstName":"A","url":"u"} ignores "A".
                if (!string.IsNullOrEmpty(firstName) && !string.IsNullOrEmpty(secondName))
                {
                    await _dispatcher.InvokeAsync(() =>
                    {
                        NavigationParameters parameter = new NavigationParameters();
                        parameter.Add("Url", url);
                        NavigationService.Navigate(firstName, secondName, "Deals_GeneralPage", parameter);
                    });
                    // Returning here prevents the fallback navigation below from running a second
                    // time.
                    return;
                }

                // Both branches hand the URL to the same Deals_GeneralPage under the "Url" key.
                await _dispatcher.InvokeAsync(() =>
                {
                    NavigationParameters parameter = new NavigationParameters();
                    parameter.Add("Url", url);
                    NavigationService.Navigate("Deals_GeneralPage", parameter);
                });
            }
            catch (Exception exception)
            {
					LogService.Error(exception.ToString());
            }
        }

        /// <summary>
        /// Perform a navigation
        /// </summary>
        /// <param name="args">navigate format:
        /// {
        ///     "firstName":"first level name",
        ///     "secondName",:"second level name",
        ///     "pageName":"pageName",
        ///     parameters:(JObject){...}
        /// }</param>
        public async void LocalNavigate(string args)
        {
            try
            {
                string firstName = null;
                string secondName = null;
                string pageName = null;
                JObject parameters = null;

                try
                {
                    // The JObject gives indexed access for the nested "parameters" object, and the
                    // dynamic view gives the plain string properties; a missing property reads as
                    // null.
                    JObject doc = JObject.Parse(args);
                    dynamic argsObject = JObject.Parse(args);
                    firstName = argsObject.firstName;
                    secondName = argsObject.secondName;
                    pageName = argsObject.pageName;
                    // The "as" cast leaves parameters null when the property is absent or is not
                    // an object, which the dashboard handler rejects.
                    parameters = doc["parameters"] as JObject;
                }
                catch (Exception exception)
                {
                    throw new Exception(string.Format("args format error, args={0}", args), exception);
                }

                if (string.IsNullOrEmpty(pageName))
                {
                    throw new Exception("parameter pageName is empty");
                }
                
                await _dispatcher.InvokeAsync(() =>
                {
                    // Page names are matched exactly and case-sensitively; any other name throws
                    // inside the dispatcher callback.
                    switch (pageName)
                    {
                        case "Games_GameDashboard":
                            NavigateToGames_GameDashboard(firstName, secondName, parameters);
                            break;
                        default:
                            throw new Exception(string.Format("Not supported page:{0}", pageName));
                    }
                });
            }
            catch (Exception exception)
            {
                LogService.Error(exception.ToString());
            }
        }

        /// <summary>
        /// Refresh current page
        /// </summary>
        public async void Refresh()
        {
            try
            {
                // The page is checked inside the callback, so the null test and the Refresh call
                // both run on the dispatcher thread.
                await _dispatcher.InvokeAsync(() =>
                {
                    if (_page != null)
                    {
                        _page.Refresh();
                    }
                });
            }
            catch (Exception exception)
            {
                LogService.Error(exception.ToString());
            }
        }

        /// <summary>
        /// Navigate to the previous page
        /// </summary>
        public async void GoBack()
        {
            try
            {
                await _dispatcher.InvokeAsync(() =>
                {
                    NavigationService.GoBack();
                });
            }
            catch (Exception exception)
            {
                LogService.Error(exception.ToString());
            }
        }

        /// <summary>
        /// Navigate to the next page
        /// </summary>
        public async void GoForward()
        {
            try
            {
                await _dispatcher.InvokeAsync(() =>
                {
                    NavigationService.GoForward();
                });
            }
            catch (Exception exception)
            {
                LogService.Error(exception.ToString());
            }
        }

        /// <summary>
        /// Runs on the dispatcher thread, called from LocalNavigate; it throws on bad input rather
        /// than logging.
        /// </summary>
        private void NavigateToGames_GameDashboard(string firstName, string secondName, JObject parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // A lightweight Game filled only from the script's fields, used when no installed game
            // matches.
            Game game = new Game();
            try
            {
                dynamic dynamicParameters = parameters;
                game.ID = parameters["gameId"].ToLong();
                game.Name = dynamicParameters.gameName;
                game.BestDeal = new GameDeal();
                // The best deal is also added to Deals, so both views of the game's deals hold the
                // same object.
                game.Deals.Add(game.BestDeal);
                // Unknown stays the platform when the token is missing, has another JSON type, or
                // its string fails to parse.
                game.BestDeal.Platform = GamePlatforms.Unknown;
                JToken platformToken = parameters["platform"];
                if (platformToken != null && platformToken.Type == JTokenType.String)
                {
                    GamePlatforms platformEnum;
                    // Case-insensitive name match, so a lowercase spelling of a member name still
                    // parses.
                    if (Enum.TryParse(platformToken.ToString(), true, out platformEnum))
                    {
                        game.BestDeal.Platform = platformEnum;
                    }
                }
                else if (platformToken != null && platformToken.Type == JTokenType.Integer)
                {
                    // A numeric platform is cast straight to the enum.
                    game.BestDeal.Platform = (GamePlatforms)platformToken.ToInt();
                }
                game.BestDeal.SourceUrl = dynamicParameters.buyUrl;
                game.Cover = new GameCover();
                // One cover URL fills all three cover sizes.
                game.Cover.Full = game.Cover.Big = game.Cover.Small = dynamicParameters.cover;
            }
            catch (Exception exception)
            {
                // Any failure while reading fields is rethrown with the whole parameters object
                // for the log.
                throw new Exception(string.Format("parameters format error, parameters={0}", parameters.ToString()), exception);
            }

            MelraZo.Interfaces.Games.Models.Game installedGame = null;
            if (_gamesService != null)
            {
                // Matches on name only and takes the first match; the script's gameId plays no
                // part in the lookup.
                installedGame = _gamesService.GetGames().FirstOrDefault(p => p.Name == game.Name);
            }

            // An installed match is passed on instead of the built Game, and the target view
            // changes with it.
            if (installedGame != null)
            {
                NavigationParameters np = new NavigationParameters();
                np.Add("Game", installedGame);
                // As in Navigate, both level names must be non-empty for the two-level overload.
                if (!string.IsNullOrEmpty(firstName) && !string.IsNullOrEmpty(secondName))
                {
                    NavigationService.Navigate(firstName, secondName, "Games_GameDashboard", np);
                }
                else
                {
                    NavigationService.Navigate("Games_GameDashboard", np);
                }
            }
            else
            {
                NavigationParameters np = new NavigationParameters();
                np.Add("Game", game);
                if (!string.IsNullOrEmpty(firstName) && !string.IsNullOrEmpty(secondName))
                {
                    NavigationService.Navigate(firstName, secondName, "Games_UninstalledGameDashboard", np);
                }
                else
                {
                    NavigationService.Navigate("Games_UninstalledGameDashboard", np);
                }
            }
        }
    }
}
