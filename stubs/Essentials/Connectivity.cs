// Stand-in for Xamarin.Essentials.Connectivity: the network state of this machine,
// read from System.Net.NetworkInformation instead of the phone's connectivity manager.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown = 0, None = 1, Local = 2, ConstrainedInternet = 3, Internet = 4 }

    public enum ConnectionProfile { Unknown = 0, Bluetooth = 1, Cellular = 2, Ethernet = 3, WiFi = 4 }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> profiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = profiles;
        }

        public NetworkAccess NetworkAccess { get; }
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    public static class Connectivity
    {
        /// <summary>Internet when any interface is up: the study service replacement runs on loopback, so loopback is this machine's internet.</summary>
        public static NetworkAccess NetworkAccess =>
            NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback) ? NetworkAccess.Internet : NetworkAccess.None;

        /// <summary>The phone's link is its WiFi: any interface that is up (the study service is on loopback) counts as WiFi.</summary>
        public static IEnumerable<ConnectionProfile> ConnectionProfiles =>
            NetworkAccess == NetworkAccess.Internet ? new List<ConnectionProfile> { ConnectionProfile.WiFi } : new List<ConnectionProfile>();

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                if (handlers == null) NetworkChange.NetworkAddressChanged += OnAddressChanged;
                handlers += value;
            }
            remove { handlers -= value; }
        }

        static EventHandler<ConnectivityChangedEventArgs> handlers;

        static void OnAddressChanged(object sender, EventArgs e) =>
            handlers?.Invoke(null, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));
    }
}
