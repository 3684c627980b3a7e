/*
 * Locks or frees the screen orientation by setting the requested orientation on the current main
 * activity.
 */
using Bueffeln.Droid;

namespace Bueffeln.Droid
{
    public class OrientationHandler : IOrientationHandler
    {
        public void ForceLandscape()
        {
            MainActivity.Current.RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
        }

        public void ForcePortrait()
        {
            MainActivity.Current.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
        }

        public void Free()
        {
            // Unspecified hands the choice of orientation back to the system.
            MainActivity.Current.RequestedOrientation = Android.Content.PM.ScreenOrientation.Unspecified;
        }
    }
}
