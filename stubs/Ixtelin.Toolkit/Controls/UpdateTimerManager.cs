// Stand-in for UpdateTimerManager / IUpdaterTimer / ITimerUpdater of the maker's Ixtelin.Toolkit
// library: one UI timer that hands the registered updaters to its owner once a second.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace Ixtelin.Toolkit.Controls
{
    /// <summary>
    /// Something on screen to refresh regularly: the element, and the group telling how.
    /// </summary>
    public interface ITimerUpdater
    {
        string GroupName { get; }

        DependencyObject AttachedObject { get; }
    }

    /// <summary>
    /// An element that refreshes the updaters registered with it.
    /// </summary>
    public interface IUpdaterTimer
    {
        void RegisterTimerUpdater(ITimerUpdater updater);

        void UnregisterTimerUpdater(ITimerUpdater updater);
    }

    public class UpdateTimerManagerUpdateEventArgs : EventArgs
    {
        public UpdateTimerManagerUpdateEventArgs(IList<ITimerUpdater> updaters)
        {
            Updaters = updaters;
        }

        /// <summary>
        /// A copy of the registered updaters: the handler may unregister while going through it.
        /// </summary>
        public IList<ITimerUpdater> Updaters { get; private set; }
    }

    public class UpdateTimerManager : IDisposable
    {
        private readonly List<ITimerUpdater> _updaters = new List<ITimerUpdater>();
        private readonly DispatcherTimer _timer;

        public UpdateTimerManager()
            : this(TimeSpan.FromSeconds(1))
        {
        }

        public UpdateTimerManager(TimeSpan interval)
        {
            _timer = new DispatcherTimer { Interval = interval };
            _timer.Tick += (s, e) => OnUpdate();
        }

        /// <summary>
        /// Raised on every tick while updaters are registered.
        /// </summary>
        public event EventHandler<UpdateTimerManagerUpdateEventArgs> Update;

        public void StartTimer()
        {
            _timer.Start();
        }

        public void RegisterTimerUpdater(ITimerUpdater updater)
        {
            if (updater != null && !_updaters.Contains(updater))
            {
                _updaters.Add(updater);
            }
        }

        public void UnregisterTimerUpdater(ITimerUpdater updater)
        {
            _updaters.Remove(updater);
        }

        public void Dispose()
        {
            _timer.Stop();
            _updaters.Clear();
        }

        private void OnUpdate()
        {
            if (_updaters.Count == 0) return;

            Update?.Invoke(this, new UpdateTimerManagerUpdateEventArgs(_updaters.ToArray()));
        }
    }
}
