/*
 * Declares asking to rate the app after an optional delay in seconds.
 */
namespace Bueffeln
{
    public interface IGuiRateAppHelper
    {
        void RateApp(int delayInSeconds = 0);
    }
}
