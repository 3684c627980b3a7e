/*
 * Triggers vibration and reports whether the device supports it.
 */
namespace Bueffeln
{
    public interface IVibrationHandler
    {
        void Vibrate();

        bool DeviceSupportsVibration();
    }
}
