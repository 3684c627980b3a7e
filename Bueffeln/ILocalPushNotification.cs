/*
 * Declares sending a local notification with a headline and message after a delay in minutes.
 */
namespace Bueffeln
{
    public interface ILocalPushNotification
    {
        void SendNotification(string headline, string message, int delayInMinuten);
    }
}
