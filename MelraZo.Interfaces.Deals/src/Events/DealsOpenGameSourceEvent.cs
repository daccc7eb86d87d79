/*
 * Prism event carrying a platform and a game name as plain strings. Both start as null and are set
 * through properties after construction.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Deals.Events
{
    public class DealsOpenGameSourceEvent : PubSubEvent<DealsOpenGameSourceArgs>
    {
    }

    public class DealsOpenGameSourceArgs
    {
        private string _platform;
        public string Platform
        {
            get { return _platform; }
            set { _platform = value; }
        }

        private string _gameName;
        public string GameName
        {
            get { return _gameName; }
            set { _gameName = value; }
        }
    }
}
