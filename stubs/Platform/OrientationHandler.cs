// Stands in for Bueffeln.Droid's OrientationHandler (requested orientation of the activity): the orientation is
// recorded and set on Device.Info, as a turned phone would report it.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Bueffeln.Platform
{
    public class OrientationHandler : IOrientationHandler
    {
        public void ForceLandscape()
        {
            Set(DeviceOrientation.Landscape);
        }

        public void ForcePortrait()
        {
            Set(DeviceOrientation.Portrait);
        }

        public void Free()
        {
            // Hands the choice back to the device, which is held upright here.
            Set(DeviceOrientation.Portrait);
        }

        static void Set(DeviceOrientation orientation)
        {
            PlatformInit.Record("orientation " + orientation);
            Device.Info.CurrentOrientation = orientation;
        }
    }
}
