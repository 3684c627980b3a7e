// Stands in for the phone's local notifications (no class in Bueffeln.Droid): each notification is recorded.
namespace Bueffeln.Platform
{
    public class LocalPushNotification : ILocalPushNotification
    {
        public void SendNotification(string headline, string message, int delayInMinuten)
        {
            PlatformInit.Record("notification in " + delayInMinuten + " min: " + headline + ": " + message);
        }
    }
}
