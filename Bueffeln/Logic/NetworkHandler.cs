/*
 * Answers connectivity queries through Xamarin.Essentials Connectivity and, from construction on,
 * calls CurrentStateHandler.SetNetworkValues on every connectivity change.
 */
using Bueffeln.Interfaces;
using System;
using System.Linq;
using Xamarin.Essentials;

namespace Bueffeln.Logic
{
    public class NetworkHandler : INetworkHandler
    {
        public NetworkHandler()
        {
            // The event is static, so each constructed instance adds its own handler.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            CurrentStateHandler.SetNetworkValues();
        }

        public bool IsBluetoothEnabled()
        {
            return Connectivity.ConnectionProfiles.Contains(ConnectionProfile.Bluetooth);
        }

        public bool IsMobileEnabled()
        {
            return Connectivity.ConnectionProfiles.Contains(ConnectionProfile.Cellular);
        }

        public bool IsWiFiEnabled()
        {
            return Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi);
        }

        public bool IsInternetAvailable()
        {
            // ConstrainedInternet and Local access both yield false.
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }
    }
}
