/*
 * Command handler contract: a command name, a busy flag, and async execution taking a pid and a
 * payload.
 */
using System.Threading.Tasks;

namespace Ixtelin.GameCaster.Handler
{
    interface IHandler
    {
        bool IsBusy { get; set; }

        string Command { get; }

        Task<Ixtelin.GameCaster.Models.HandleResult> ExecuteAsync(int pid, string json);
    }
}
