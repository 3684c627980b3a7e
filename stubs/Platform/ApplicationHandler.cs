// Stands in for the phone's application control (no class in Bueffeln.Droid): closing ends the host's session;
// no older app was ever installed on this machine, so it left no sync data.
using Bueffeln.Dtos.Logic;
using Xamarin.Forms;

namespace Bueffeln.Platform
{
    public class ApplicationHandler : IApplicationHandler
    {
        public void CloseApplication()
        {
            Device.PlatformServices.QuitApplication();
        }

        public OldAppWebSyncData LoadOldAppWebSyncData()
        {
            return new OldAppWebSyncData();
        }
    }
}
