/*
 * Declares async checks for external storage and push notification permissions.
 */
using System.Threading.Tasks;

namespace Bueffeln
{
    public interface IPermissionHandler
    {
        Task<bool> CheckExternalStoragePermissionAsync();
        Task<bool> CheckPushNotificationPermissionAsync();
    }
}
