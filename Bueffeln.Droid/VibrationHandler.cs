/*
 * Vibrates the device once for 500 ms at default amplitude when a vibrator is present; failures
 * are written to the console instead of thrown.
 */
using Android.Content;
using Android.OS;
using System;

namespace Bueffeln.Droid
{
    public class VibrationHandler : IVibrationHandler
    {
        public void Vibrate()
        {
            int milliseconds = 500;
            if (DeviceSupportsVibration())
            {

                using (var vibrator = (Vibrator)Android.App.Application.Context.GetSystemService(Context.VibratorService))
                {

                    if (milliseconds < 0)
                    {
                        milliseconds = 0;
                    }

                    try
                    {
                        // VibrationEffect exists from API level 26.
                        vibrator.Vibrate(VibrationEffect.CreateOneShot(milliseconds, VibrationEffect.DefaultAmplitude));
                    }
                    catch (Exception)
                    {
                        Console.WriteLine("Unable to vibrate Android device, ensure VIBRATE permission is set.");
                    }
                }
            }
        }

        public bool DeviceSupportsVibration()
        {
            using (var vibrator = (Vibrator)Android.App.Application.Context.GetSystemService(Context.VibratorService))
            {
                // HasVibrator exists from API level 11, so older devices are assumed to have a
                // vibrator; only a newer device that reports none returns false.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 11 && !vibrator.HasVibrator)
                {
                    Console.WriteLine("Android device does not have vibrator.");
                    return false;
                }
                return true;
            }
        }
    }
}
