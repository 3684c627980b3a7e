// Stands in for Bueffeln.Droid's ScreenshotHandler (draws the activity window into a JPEG): nothing is drawn on a
// screen here, so the picture is the view's area in its background colour, as JPEG.
using System.IO;
using SkiaSharp;
using Xamarin.Forms;

namespace Bueffeln.Platform
{
    public class ScreenshotHandler : IScreenshotHandler
    {
        public void SaveScreenshot(VisualElement view, string fileName)
        {
            File.WriteAllBytes(Path.Combine(PlatformInit.AppDataFolder, fileName), TakeScreenshot(view));
        }

        public byte[] TakeScreenshot(VisualElement view)
        {
            var screen = Device.Info.PixelScreenSize;
            int width = (int)(view?.Width > 0 ? view.Width * Device.Info.ScalingFactor : screen.Width);
            int height = (int)(view?.Height > 0 ? view.Height * Device.Info.ScalingFactor : screen.Height);
            var color = view == null || view.BackgroundColor.IsDefault ? Color.White : view.BackgroundColor;

            using (var bitmap = new SKBitmap(width, height))
            {
                bitmap.Erase(new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255)));
                using (var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90))
                    return data.ToArray();
            }
        }
    }
}
