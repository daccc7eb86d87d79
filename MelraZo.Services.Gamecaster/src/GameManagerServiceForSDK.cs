using Ixtelin.GameCaster.Common.InputInterface;
using System.Threading.Tasks;

namespace MelraZo.Services.Gamecaster
{
    /// <summary>
    /// Gives the capture engine the name of the game a process belongs to, through the games
    /// service the module was handed (null while there is none).
    /// </summary>
    class GameManagerServiceForSDK : IGamesManagerService
    {
        private GamecasterServiceModule _module;

        public GameManagerServiceForSDK(GamecasterServiceModule module)
        {
            _module = module;
        }

        public Task<string> GetGameNameAsync(int pid)
        {
            return Task.Run(() =>
            {
                var gamesService = _module.GamesService;
                return gamesService == null ? null : gamesService.GetCurrentRunningGameName(pid.ToString());
            });
        }
    }
}
