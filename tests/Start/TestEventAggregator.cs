using System.Reflection;
using MelraZo.Common.Events;
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Tests.Start
{
    /// <summary>
    /// The program sets EventService's aggregator once at start. Tests do the same: the first one sets it,
    /// and the modules and subscribers of every later test share it.
    /// </summary>
    internal static class TestEventAggregator
    {
        private static readonly object _lock = new object();

        public static void EnsureInitialized()
        {
            lock (_lock)
            {
                if (typeof(EventService).GetField("_eventAggregator", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) == null)
                {
                    EventService.Initialize(new EventAggregator());
                }
            }
        }
    }
}
