/*
 * Captures the current screen as JPEG bytes by drawing the root view of the activity held in
 * MainActivity.Context onto a bitmap. Saving to a file is not supported on this platform.
 */
using Android.App;
using Android.Graphics;
using Android.Views;
using System;
using System.IO;
using Environment = Android.OS.Environment;


namespace Bueffeln.Droid
{
    public class ScreenshotHandler : IScreenshotHandler
    {
        public void SaveScreenshot(Xamarin.Forms.VisualElement view, string fileName)
        {
            throw new NotSupportedException();
        }

        public byte[] TakeScreenshot(Xamarin.Forms.VisualElement view)
        {
            try
            {
                // Any failure, including a context that is not an Activity, is reported and yields
                // null, so callers must handle a null result.
                if (MainActivity.Context is Activity)
                {
                    View activityView = ((Activity)MainActivity.Context).Window.DecorView.RootView;
                    using (var bmp = Bitmap.CreateBitmap(activityView.Width, activityView.Height, Bitmap.Config.Argb8888))
                    {
                        var canvas = new Canvas(bmp);
                        activityView.Draw(canvas);
                        using (MemoryStream ms = new MemoryStream())
                        {
                            // Quality is 90 of 100, and the bitmap has the root view's full size
                            // in ARGB_8888.
                            bmp.Compress(Bitmap.CompressFormat.Jpeg, 90, ms);
                            ms.Position = 0;
                            return ms.ToArray();
                        }
                    }
                }
                else
                {
                    throw new Exception("MainActivity.Context is not Activity");
                }
            }
            catch(Exception ex)
            {
                ExceptionHandler.ReportBackgroundException(ex, "Fehler beim Erstellen eines Screenshots");
                return null;
            }
        }
    }
}
