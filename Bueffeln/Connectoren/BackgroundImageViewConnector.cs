/*
 * Static delegate slots that callers invoke to switch views or get a background-image height.
 */
using System;

namespace Bueffeln.Connectoren
{
    public static class BackgroundImageViewConnector
    {
        public static Action<string> ChangeToView { get; set; }

        public static Func<bool, double> GetBackgroundImageHeight { get; set; }
    }
}
