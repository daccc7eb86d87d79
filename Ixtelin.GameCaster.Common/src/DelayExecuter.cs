/*
 * Debounces actions. Execute queues an action under an id, then waits while IsWait holds and until
 * no call has arrived for the configured interval. It then runs every queued action once and
 * clears the queue. A call made while a run is pending only queues or replaces its action and
 * returns false. The call that started the run returns true after the actions finish.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Ixtelin.GameCaster.Common
{
    public class DelayExecuter
    {
        double _milliseconds;
        DateTime lastExecuteTime;
        bool isRunning = false;
        public bool IsWait { get; set; } = false;
        private readonly string _defaultID = Guid.NewGuid().ToString();
        Dictionary<string, Action> _cacheActions = new Dictionary<string, Action>();
        SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        public DelayExecuter()
        {

        }
        public DelayExecuter(double milliseconds)
        {
            _milliseconds = milliseconds;
        }
        /// <summary>
        /// Example with a 500 ms interval: two calls with no id at 0 and 300 ms share the default
        /// id. The second call replaces the first action and returns false. The first call polls
        /// every 100 ms and runs only the second action at about 800 ms.
        /// </summary>
        public async Task<bool> Execute(Action action, string id = null, bool overwriteAction = true)
        {
            lastExecuteTime = DateTime.Now;

            if (id == null)
            {
                id = _defaultID;
            }
            if (isRunning)
            {
                if (overwriteAction)
                {
                    await _semaphoreSlim.WaitAsync();
                    _cacheActions[id] = action;
                    _semaphoreSlim.Release();
                }

                return false;
            }
            await _semaphoreSlim.WaitAsync();
            _cacheActions[id] = action;
            _semaphoreSlim.Release();


            isRunning = true;
            while (IsWait)
            {
                await Task.Delay(100);
            }
            if (_milliseconds > 0)
            {
                TimeSpan subtime = DateTime.Now - lastExecuteTime;
                // lastExecuteTime moves with every later call, so each one extends this wait.
                while (subtime < TimeSpan.FromMilliseconds(_milliseconds))
                {
                    await Task.Delay(100);
                    subtime = DateTime.Now - lastExecuteTime;
                }
            }
            await _semaphoreSlim.WaitAsync();
            try
            {
                // If an action throws, the later ones are skipped, the queue is still cleared and
                // the exception reaches the caller.
                foreach (var item in _cacheActions)
                {
                    item.Value.Invoke();
                }
            }
            finally
            {
                _cacheActions.Clear();

                _semaphoreSlim.Release();
                isRunning = false;
            }
            return true;
        }
    }
}
