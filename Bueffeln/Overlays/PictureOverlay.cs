/*
 * Shows the image bytes from the static ImgData with pinch zoom between 1x and 4x and panning
 * limited to the zoomed image's overflow. The constructor measures and sizes the image once. Each
 * size change of the overlay resets zoom and pan and sizes the image again. Pinch updates
 * accumulate a scale factor, pan updates move the content from where the pan started, and Clamp
 * keeps the translation within bounds. Starting a pinch cancels a running pan until the next pan
 * starts.
 */
using System;
using Bueffeln.Controls;
using Bueffeln.Interfaces;
using Bueffeln.Views;
using Xamarin.Forms;

namespace Bueffeln.Overlays
{
    public class PictureOverlay : OverlayBase
    {
        #region Public Properties
        /// <summary>
        /// Read only in the constructor, so it must be set before the overlay is created.
        /// </summary>
        public static byte[] ImgData { get; set; }
        #endregion Public Properties

        #region ZoomProperties
        /// <summary>
        /// Content scale captured when a pinch starts; it weights each pinch step.
        /// </summary>
        private double startScale = 0;
        /// <summary>
        /// Running scale across pinch gestures. It starts at 0 and is raised to 1 by the first
        /// update.
        /// </summary>
        private double currentScale = 0;

        private double xTranslationStart = 0;
        private double yTranslationStart = 0;

        /// <summary>
        /// Translation at the moment a pan starts; pan offsets are added to it.
        /// </summary>
        private double xStart = 0;
        private double yStart = 0;
        private bool isPanStarted = false;

        private Size imageSize;
        private BueffelnImage image;
        #endregion ZoomProperties

        public PictureOverlay()
        {
            BackgroundColor = BueffelnHelper.GetStyle().DefaultBackgroundColor;

            // A height below 1 is treated as an unknown size.
            imageSize = BueffelnHelper.GetService<IImageMeter>(true).GetImageSize(ImgData);

            image = new BueffelnImage();

            // An image of unknown size fills the overlay. One of known size is centred, and the
            // size handler sets its size request.
            if (imageSize.Height < 1)
            {
#pragma warning disable CA1416 // Plattformkompatibilität überprüfen
                image.VerticalOptions = LayoutOptions.FillAndExpand;
#pragma warning restore CA1416 // Plattformkompatibilität überprüfen
#pragma warning disable CA1416 // Plattformkompatibilität überprüfen
                image.HorizontalOptions = LayoutOptions.FillAndExpand;
#pragma warning restore CA1416 // Plattformkompatibilität überprüfen
            }
            else
            {
                image.VerticalOptions = LayoutOptions.Center;
                image.HorizontalOptions = LayoutOptions.Center;
            }

            image.Source = ImgData.ToImageSource();
            Content = image;

            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += Pinch_PinchUpdated;
            GestureRecognizers.Add(pinchGesture);

            var panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += Pan_PanUpdated;
            GestureRecognizers.Add(panGesture);

            SizeChanged += PictureOverlay_SizeChanged;
        }

        /// <summary>
        /// Resets all zoom and pan state, because the translation limits depend on the previous
        /// size. An image larger than the overlay in either dimension fills it. A smaller one is
        /// requested at its measured size, so it is not scaled up.
        /// </summary>
        private void PictureOverlay_SizeChanged(object sender, EventArgs e)
        {
            startScale = 0;
            currentScale = 0;
            xTranslationStart = 0;
            yTranslationStart = 0;
            xStart = 0;
            yStart = 0;

            Content.TranslationX = 0;
            Content.TranslationY = 0;
            Content.Scale = 1;
            if (imageSize.Height > 0)
            {
                if (imageSize.Height > Height || imageSize.Width > Width)
                {
#pragma warning disable CA1416 // Plattformkompatibilität überprüfen
                    image.VerticalOptions = LayoutOptions.FillAndExpand;
#pragma warning restore CA1416 // Plattformkompatibilität überprüfen
#pragma warning disable CA1416 // Plattformkompatibilität überprüfen
                    image.HorizontalOptions = LayoutOptions.FillAndExpand;
#pragma warning restore CA1416 // Plattformkompatibilität überprüfen
                }
                else
                {
                    image.HeightRequest = imageSize.Height;
                    image.WidthRequest = imageSize.Width;
                }
            }
        }

        private void Pan_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (e.StatusType == GestureStatus.Started)
            {
                isPanStarted = true;

                xStart = Content.TranslationX;
                yStart = Content.TranslationY;
            }
            else if (e.StatusType == GestureStatus.Running && isPanStarted)
            {
                // Scaling is centred on the view, so half the overflow is available on each side.
                // Example: content 400 wide at scale 2 in a 400-wide overlay is 800 wide, so x
                // stays between -200 and 200. With no overflow, TranslationX is left unchanged.
                var xMax = Content.Width * Content.Scale;
                if (xMax > Width)
                {
                    // Finger movement is multiplied by the current scale.
                    var x = xStart + (e.TotalX * Content.Scale);
                    var minX = -(xMax - Width) / 2;
                    var maxX = (xMax - Width) / 2;
                    x = Clamp(x, minX, maxX);

                    Content.TranslationX = x;
                }

                var yMax = Content.Height * Content.Scale;
                if (yMax > Height)
                {
                    var y = yStart + (e.TotalY * Content.Scale);
                    var minY = -(yMax - Height) / 2;
                    var maxY = (yMax - Height) / 2;
                    y = Clamp(y, minY, maxY);

                    Content.TranslationY = y;
                }
            }
            else if (e.StatusType == GestureStatus.Completed)
            {
                isPanStarted = false;
            }
        }

        private void Pinch_PinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                // Stops a running pan so that its updates do not compete with the pinch.
                isPanStarted = false;

                startScale = Content.Scale;
                xTranslationStart = Content.TranslationX;
                yTranslationStart = Content.TranslationY;
            }
            else if (e.Status == GestureStatus.Running)
            {
                // e.Scale is the change since the previous update, so the step is added. Example:
                // startScale 2 and e.Scale 1.1 add 0.2. The first update ever adds to 0 and is
                // raised to 1 by the lower bound.
                currentScale += (e.Scale - 1) * startScale;
                currentScale = Math.Max(1, currentScale);
                currentScale = Math.Min(4, currentScale);

                Content.Scale = currentScale;

                // At 1x nothing overflows, so the content is animated back to the centre.
                if (currentScale == 1)
                {
#pragma warning disable CA1416 // Plattformkompatibilität überprüfen
                    Content.TranslateTo(0, 0);
#pragma warning restore CA1416 // Plattformkompatibilität überprüfen
                }
            }
        }

        private double Clamp(double val, double min, double max)
        {
            // CompareTo orders NaN below every number, so a NaN value returns min.
            if (val.CompareTo(min) < 0) // if the val is less then min
            {
                return min;
            }
            if (val.CompareTo(max) > 0) // if the val is greater that max
            {
                return max;
            }
            return val; // return val since it's inside limits
        }

        private void Tap_Tapped(object sender, EventArgs e)
        {
            OverlayHelper.ThrowHideOverlayCalledEvent();
        }
    }
}
