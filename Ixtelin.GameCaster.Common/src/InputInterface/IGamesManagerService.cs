/*
 * Async lookup that returns a game name for an integer pid.
 */
using System.Threading.Tasks;

namespace Ixtelin.GameCaster.Common.InputInterface
{
    public interface IGamesManagerService
    {
        Task<string> GetGameNameAsync(int pid);
    }
}
