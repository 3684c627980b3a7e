using System;
using System.IO;
using System.Threading;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// The background picture behind a page's header and content. Full screen it fills the whole
    /// view; otherwise it runs across the top at the view's width in the picture's own
    /// proportions, and GetBackgroundImageHeight tells the page how far down it reaches.
    /// </summary>
    public class BackgroundImageView : ContentView
    {
        /// <summary>
        /// The rounded edge with which page content lies over the bottom of the picture.
        /// </summary>
        private const double RUNDUNG = 10;

        private readonly Image image;
        private Size imageSize;
        private bool fullScreen;

        public BackgroundImageView()
        {
            InputTransparent = true;
            image = new Image { VerticalOptions = LayoutOptions.Start };
            Content = image;
            SizeChanged += (s, e) => SetImageHeight();
        }

        public void ChangeImage(ImageSource imageSource, Aspect aspect, bool fullScreen)
        {
            this.fullScreen = fullScreen;
            imageSize = GetImageSize(imageSource);
            image.Aspect = aspect;
            image.Source = imageSource;
            SetImageHeight();
        }

        /// <summary>
        /// How far the picture reaches down from the top of this view, e.g. 240 for a 1000x600
        /// picture at a width of 400. ohneHeader takes off the header height (for content that
        /// starts below the header), ohneRundung the rounded edge. 0 while nothing is known.
        /// </summary>
        public double GetBackgroundImageHeight(bool ohneHeader = false, bool ohneRundung = false)
        {
            double height = fullScreen ? Height : (imageSize.Width > 0 && Width > 0 ? Width * imageSize.Height / imageSize.Width : 0);

            if (ohneHeader)
            {
                height -= BueffelnHelper.GetStyle().HeaderHeight;
            }
            if (ohneRundung)
            {
                height -= RUNDUNG;
            }

            return Math.Max(0, height);
        }

        private void SetImageHeight()
        {
            image.VerticalOptions = fullScreen ? LayoutOptions.Fill : LayoutOptions.Start;
            image.HeightRequest = fullScreen ? -1 : GetBackgroundImageHeight();
        }

        /// <summary>
        /// Measured from the picture's bytes; only pictures given as a stream can be measured. A
        /// seekable stream is put back to its start for the image to read it again.
        /// </summary>
        private static Size GetImageSize(ImageSource imageSource)
        {
            if (imageSource is StreamImageSource streamImageSource)
            {
                Stream stream = streamImageSource.Stream(CancellationToken.None).Result;
                if (stream != null)
                {
                    var memoryStream = new MemoryStream();
                    stream.CopyTo(memoryStream);
                    if (stream.CanSeek)
                    {
                        stream.Position = 0;
                    }
                    return BueffelnHelper.GetService<IImageMeter>(true).GetImageSize(memoryStream.ToArray());
                }
            }
            return Size.Zero;
        }
    }
}
