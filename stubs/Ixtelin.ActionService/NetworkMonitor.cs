// Stand-in for the maker's Ixtelin.ActionService library: network up/down watcher, built on
// System.Net.NetworkInformation.
using System;
using System.Net.NetworkInformation;

namespace Ixtelin.ActionService
{
    public class NetworkChangedEventArgs : EventArgs
    {
        public bool NetworkIsUp { get; set; }
    }

    public class NetworkMonitor
    {
        public NetworkMonitor()
        {
            NetworkChange.NetworkAvailabilityChanged += (s, e) =>
                NetworkChanged?.Invoke(this, new NetworkChangedEventArgs { NetworkIsUp = e.IsAvailable });
        }

        public event EventHandler<NetworkChangedEventArgs> NetworkChanged;

        public static bool NetworkIsUp
        {
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }
    }
}
