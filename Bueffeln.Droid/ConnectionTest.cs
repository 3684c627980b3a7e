/*
 * Reports whether the device has a connected network and whether that network runs over Wi-Fi or
 * mobile data, using the system ConnectivityManager reached through the context held by
 * MainActivity. IsConnected reads the active NetworkInfo on every API level. The Wi-Fi and mobile
 * checks branch on the API level: level 27 and below compare the NetworkInfo type, and later
 * levels test the transports in the active Network's capabilities.
 */
using System;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Bueffeln.Droid;
using Plugin.CurrentActivity;

namespace Bueffeln.Droid
{
    class ConnectionTest : IConnectionTest
    {
        /// <summary>
        /// Used by the other checks; it returns null when no network is active, and callers treat
        /// that as not connected.
        /// </summary>
        public static NetworkInfo GetNetworkInfo(Context context)
        {
            ConnectivityManager cm = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
            return cm.ActiveNetworkInfo;
        }

        public bool IsConnected()
        {
            NetworkInfo info = GetNetworkInfo(MainActivity.Context);
            // A network only counts when the info is non-null and IsConnected is true, so a
            // network that is still connecting reports false.
            if (info != null && info.IsConnected)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool IsConnectedWifi()
        {
            if ((int)Build.VERSION.SdkInt <= 27)
            {

                NetworkInfo info = GetNetworkInfo(MainActivity.Context);

                if (info != null && info.IsConnected && info.Type == ConnectivityType.Wifi)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                ConnectivityManager cm = (ConnectivityManager)MainActivity.Context.GetSystemService(Context.ConnectivityService);
                Network activeNetwork = cm.ActiveNetwork;
                NetworkCapabilities capabilities = cm.GetNetworkCapabilities(activeNetwork);
                // A null capabilities object falls through to false. Unlike the older branch, this
                // path tests only the transport and does not check IsConnected.
                if (capabilities != null)
                {
                    if (capabilities.HasTransport(TransportType.Wifi))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsConnectedMobile()
        {
            if ((int)Build.VERSION.SdkInt <= 27)
            {

                NetworkInfo info = GetNetworkInfo(MainActivity.Context);

                if (info != null && info.IsConnected && info.Type == ConnectivityType.Mobile)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                ConnectivityManager cm = (ConnectivityManager)MainActivity.Context.GetSystemService(Context.ConnectivityService);
                Network activeNetwork = cm.ActiveNetwork;
                NetworkCapabilities capabilities = cm.GetNetworkCapabilities(activeNetwork);
                if (capabilities != null)
                {
                    // Cellular transport stands in for the ConnectivityType.Mobile check used on
                    // older levels.
                    if (capabilities.HasTransport(TransportType.Cellular))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
