/*
 * Declares three parameterless boolean checks: IsConnected, IsConnectedWifi and IsConnectedMobile.
 */
namespace Bueffeln
{
    public interface IConnectionTest
    {
        bool IsConnected();
        bool IsConnectedWifi();
        bool IsConnectedMobile();


    }
}
