/*
 * Declares checks for Bluetooth, mobile data, WiFi, and internet availability.
 */
namespace Bueffeln
{
    public interface INetworkHandler
    {
        bool IsBluetoothEnabled();

        bool IsMobileEnabled();

        bool IsWiFiEnabled();

        bool IsInternetAvailable();
    }
}
