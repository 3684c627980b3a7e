// Stands in for Bueffeln.Droid's PermissionHandler: this machine asks no user, every permission is granted.
using System.Threading.Tasks;

namespace Bueffeln.Platform
{
    public class PermissionHandler : IPermissionHandler
    {
        public Task<bool> CheckExternalStoragePermissionAsync()
        {
            return Task.FromResult(true);
        }

        public Task<bool> CheckPushNotificationPermissionAsync()
        {
            return Task.FromResult(true);
        }
    }
}
