using Ixtelin.GameCaster.Common.Serializer;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Ixtelin.GameCaster.Host.Handlers
{
    /// <summary>
    /// The requests one side of the client/host link has sent and waits to be answered: each waits
    /// for the other side's "Result" message with the request's Guid, at most 60 s.
    /// </summary>
    public class PendingReplies
    {
        private readonly ConcurrentDictionary<string, TaskCompletionSource<string>> _pending = new ConcurrentDictionary<string, TaskCompletionSource<string>>();

        /// <summary>
        /// Sends a request under a new Guid and returns the Data of the HandleResult answered, as
        /// JSON text (null when nothing or no data was answered).
        /// </summary>
        public async Task<string> SendAsync(string type, Func<Guid, Task> send, Action<string> printLog, string peer)
        {
            var guid = Guid.NewGuid();
            var waiting = new TaskCompletionSource<string>();
            _pending[guid.ToString()] = waiting;
            await send(guid);
            var finished = await Task.WhenAny(waiting.Task, Task.Delay(TimeSpan.FromSeconds(60)));
            TaskCompletionSource<string> removed;
            _pending.TryRemove(guid.ToString(), out removed);
            if (finished != waiting.Task)
            {
                printLog($"{type} no answer from {peer}");
                return null;
            }
            var answer = waiting.Task.Result;
            if (string.IsNullOrEmpty(answer))
            {
                return null;
            }
            var result = JsonHelper.JsonDeserialize<HandleResult>(answer);
            return result?.Data == null ? null : JsonHelper.JsonSerialize(result.Data);
        }

        /// <summary>
        /// Hands a "Result" message to the request waiting under its Guid.
        /// </summary>
        public void Complete(string guid, string dataInfo)
        {
            TaskCompletionSource<string> waiting;
            if (guid != null && _pending.TryRemove(guid, out waiting))
            {
                waiting.TrySetResult(dataInfo);
            }
        }
    }
}
