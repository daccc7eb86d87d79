using System.Threading.Tasks;
using Ixtelin.GameCaster.Models;

namespace Ixtelin.GameCaster.Handler
{
    /// <summary>
    /// Base of the overlay command handlers. ExecuteAsync marks the handler busy while
    /// DoExecuteAsync runs; DoExecuteAsync runs DoExecute unless a handler overrides it.
    /// </summary>
    abstract class BaseHandler : IHandler
    {
        public bool IsBusy { get; set; }

        public abstract string Command { get; }

        public virtual async Task<HandleResult> ExecuteAsync(int pid, string json)
        {
            IsBusy = true;
            try
            {
                return await DoExecuteAsync(pid, json);
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected virtual Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            return Task.FromResult(DoExecute(pid, json));
        }

        protected virtual HandleResult DoExecute(int pid, string json)
        {
            return null;
        }
    }
}
