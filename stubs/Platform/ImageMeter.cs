// Stands in for the phone's image measuring (no class in Bueffeln.Droid): the size is read from the image's header with SkiaSharp.
using SkiaSharp;
using Xamarin.Forms;

namespace Bueffeln.Platform
{
    public class ImageMeter : IImageMeter
    {
        /// <summary>Size 0 x 0 when the bytes are no image.</summary>
        public Size GetImageSize(byte[] image)
        {
            using (var codec = image == null || image.Length == 0 ? null : SKCodec.Create(new SKMemoryStream(image)))
            {
                return codec == null ? new Size(0, 0) : new Size(codec.Info.Width, codec.Info.Height);
            }
        }
    }
}
