// Stands in for Bueffeln.Droid's VibrationHandler: the half-second vibration is recorded.
namespace Bueffeln.Platform
{
    public class VibrationHandler : IVibrationHandler
    {
        public void Vibrate()
        {
            PlatformInit.Record("vibrate 500 ms");
        }

        public bool DeviceSupportsVibration()
        {
            return true;
        }
    }
}
