/*
 * Queued tasks go into a linked list under a lock, and each QueueTask starts a thread-pool worker
 * while fewer than maxDegreeOfParallelism are running. Each worker takes tasks from the front
 * until the list is empty, then lowers the worker count and ends. The list and the worker count
 * share one lock, so a new task either waits for a running worker or starts a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MelraZo.Common
{
    /// <summary>
    /// Runs its tasks on thread-pool threads, at most maxDegreeOfParallelism at a time, in the order
    /// they were queued.
    /// </summary>
    public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {
        // Set on the threads while they run this scheduler's tasks, so inlined tasks can be allowed.
        [ThreadStatic]
        private static bool _isProcessingItems;

        private readonly LinkedList<Task> _tasks = new LinkedList<Task>();
        private readonly int _maxDegreeOfParallelism;
        /// <summary>
        /// Workers started and not yet ended; changed only under the _tasks lock and never above
        /// _maxDegreeOfParallelism.
        /// </summary>
        private int _runningWorkers;

        public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism)
        {
            if (maxDegreeOfParallelism < 1) throw new ArgumentOutOfRangeException("maxDegreeOfParallelism");
            _maxDegreeOfParallelism = maxDegreeOfParallelism;
        }

        public sealed override int MaximumConcurrencyLevel
        {
            get { return _maxDegreeOfParallelism; }
        }

        protected sealed override void QueueTask(Task task)
        {
            lock (_tasks)
            {
                _tasks.AddLast(task);
                if (_runningWorkers < _maxDegreeOfParallelism)
                {
                    _runningWorkers++;
                    // The count rises before the worker runs, so a second QueueTask at the same
                    // moment sees it: with a limit of 2 and three tasks queued quickly, two
                    // workers start and the third task waits in the list.
                    ThreadPool.UnsafeQueueUserWorkItem(_ => RunTasks(), null);
                }
            }
        }

        protected sealed override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // Only a thread already working for this scheduler may run a task inline.
            if (!_isProcessingItems) return false;

            // A queued task is taken out of the list first; if a worker already took it, it is not
            // run here.
            if (taskWasPreviouslyQueued && !TryDequeue(task)) return false;

            return TryExecuteTask(task);
        }

        protected sealed override bool TryDequeue(Task task)
        {
            lock (_tasks)
            {
                return _tasks.Remove(task);
            }
        }

        protected sealed override IEnumerable<Task> GetScheduledTasks()
        {
            bool lockTaken = false;
            try
            {
                Monitor.TryEnter(_tasks, ref lockTaken);
                // When the lock is busy the call fails at once with NotSupportedException instead
                // of waiting.
                if (!lockTaken) throw new NotSupportedException();
                return _tasks.ToArray();
            }
            finally
            {
                if (lockTaken) Monitor.Exit(_tasks);
            }
        }

        private void RunTasks()
        {
            _isProcessingItems = true;
            try
            {
                while (true)
                {
                    Task task;
                    lock (_tasks)
                    {
                        if (_tasks.Count == 0)
                        {
                            // Lowering the count in the same lock QueueTask checks means a task
                            // queued right after this empty check starts a new worker rather than
                            // being left in the list.
                            _runningWorkers--;
                            return;
                        }
                        task = _tasks.First.Value;
                        _tasks.RemoveFirst();
                    }
                    TryExecuteTask(task);
                }
            }
            finally
            {
                _isProcessingItems = false;
            }
        }
    }
}
