/*
 * Answers two separate questions through the context held by MainActivity: whether the Wi-Fi radio
 * is switched on, and whether any active network is connected.
 */
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Bueffeln.Droid;
using Plugin.CurrentActivity;

namespace Bueffeln.Droid
{
    public class NetworkHandler : INetworkHandler
    {
        public bool IsWiFiEnabled()
        {
            WifiManager wifi = (WifiManager)MainActivity.Context.GetSystemService(Context.WifiService);

            // This reflects only whether Wi-Fi is enabled, not whether it has joined a network.
            if (wifi.IsWifiEnabled == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool IsInternetAvailable()
        {
            Context c = MainActivity.Context;
            ConnectivityManager connectivityManager = (ConnectivityManager)c.GetSystemService(Context.ConnectivityService);
            NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
            // A null info means no network is active, so the method returns false.
            return activeNetworkInfo != null && activeNetworkInfo.IsConnected;
        }
    }
}
