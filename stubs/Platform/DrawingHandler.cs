// Stands in for the phone's image scaling (no class in Bueffeln.Droid), done here with SkiaSharp.
using SkiaSharp;

namespace Bueffeln.Platform
{
    public class DrawingHandler : IDrawingHandler
    {
        /// <summary>The image shrunk to fit the area, keeping its aspect; one that already fits or can't be read comes back as it is.</summary>
        public byte[] ScaleToArea(byte[] image, int areaWidth, int areaHeight)
        {
            using (var codec = image == null ? null : SKCodec.Create(new SKMemoryStream(image)))
            {
                if (codec == null)
                    return image;

                var info = codec.Info;
                float scale = System.Math.Min((float)areaWidth / info.Width, (float)areaHeight / info.Height);
                if (scale >= 1)
                    return image;

                using (var bitmap = SKBitmap.Decode(codec))
                using (var scaled = bitmap.Resize(new SKImageInfo(System.Math.Max(1, (int)(info.Width * scale)), System.Math.Max(1, (int)(info.Height * scale))), SKFilterQuality.Medium))
                using (var data = scaled.Encode(codec.EncodedFormat == SKEncodedImageFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, 90))
                    return data.ToArray();
            }
        }
    }
}
