// Stands in for the phone store's licence check (no class in Bueffeln.Droid): this machine holds no licence,
// so the check always refuses and the app is closed, as an unlicensed install is on the phone.
using Xamarin.Forms;

namespace Bueffeln.Platform
{
    public class LicenseHandler : ILicenseHandler
    {
        public void CheckLicenseValid()
        {
            PlatformInit.Record("licence refused");
            BueffelnHelper.GetSettings().ValidGoogleLicenseExists = false;
            Device.PlatformServices.QuitApplication();
        }
    }
}
