/*
 * Draws a Forms TiledBackgroundImageView as a native view that repeats its image across the whole
 * canvas. The renderer creates the native view once and passes screen density so Forms padding can
 * be turned into pixels. The view's hidden Width and Height subtract that padding and feed the
 * tile scale. Each draw decodes the image bytes, picks a scale factor and fills rows of scaled
 * tiles from the top-left corner.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Bueffeln.Controls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(TiledBackgroundImageView), typeof(Bueffeln.Droid.TiledBackgroundImageRenderer))]

namespace Bueffeln.Droid
{
    public class TiledBackgroundImage : Android.Views.View
    {
        private readonly float density;

        public TiledBackgroundImageView TiledBackgroundImageView { get; set; }
        /// <summary>
        /// Hides View.Width: padding is in Forms units, so it is multiplied by density; 20 units of
        /// horizontal padding at density 2.0 remove 40 px.
        /// </summary>
        public new int Width
        {
            get
            {
                return base.Width - (int)Resize(TiledBackgroundImageView.Padding.HorizontalThickness);
            }
        }
        public new int Height
        {
            get
            {
                return base.Height - (int)Resize(TiledBackgroundImageView.Padding.VerticalThickness);
            }
        }

        public TiledBackgroundImage(float density, Context context, TiledBackgroundImageView tiledBackgroundImageView) : base(context)
        {
            this.density = density;
            this.TiledBackgroundImageView = tiledBackgroundImageView;
        }

        public TiledBackgroundImage(float density, Context context, IAttributeSet attributes, TiledBackgroundImageView tiledBackgroundImageView) : base(context, attributes)
        {
            this.density = density;
            this.TiledBackgroundImageView = tiledBackgroundImageView;
        }

        public TiledBackgroundImage(float density, Context context, IAttributeSet attributes, int defStyle, TiledBackgroundImageView tiledBackgroundImageView) : base(context, attributes, defStyle)
        {
            this.density = density;
            this.TiledBackgroundImageView = tiledBackgroundImageView;
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            if(TiledBackgroundImageView.Height <= 0 || TiledBackgroundImageView.Width <= 0) { return; }

            Bitmap imageBase = BitmapFactory.DecodeByteArray(TiledBackgroundImageView.Image, 0, TiledBackgroundImageView.Image.Length);
            
            if(imageBase.Height > 0 && imageBase.Width > 0)
            {
                int startX = 0;
                int startY = 0;
                // The default scale is the smaller screen dimension divided by 1500; a vertical
                // repeat count takes precedence over a horizontal one.
                double x = Math.Min(DeviceInformationHandler.DeviceInformation.ScreenWidth, DeviceInformationHandler.DeviceInformation.ScreenHeight) / 1500;
                if (TiledBackgroundImageView.RepeatCountY > 0)
                {
                    // Scales so RepeatCountY tiles fill the padded height: Height 600,
                    // RepeatCountY 3 and a 100 px image give x = 2, so tiles are 200 px tall.
                    x = ((double)Height / (double)TiledBackgroundImageView.RepeatCountY) / (double)imageBase.Height;
                }
                else if(TiledBackgroundImageView.RepeatCountX > 0)
                {
                    x = ((double)Width / (double)TiledBackgroundImageView.RepeatCountX) / (double)imageBase.Width;
                }

                // Tiles cover the full canvas, not just the padded area, and the last row and
                // column may be cut off at the edge.
                while (startY < canvas.Height)
                {
                    while (startX < canvas.Width)
                    {
                        Bitmap image = Bitmap.CreateScaledBitmap(imageBase, (int)(imageBase.Width * x), (int)(imageBase.Height * x), false);
                        canvas.DrawBitmap(image, startX, startY, new Paint());
                        startX += (int)(imageBase.Width * x);
                    }
                    startY += (int)(imageBase.Height * x);
                    startX = 0;
                }
            }
            
        }

        private float Resize(float input)
        {
            return input * density;
        }

        private float Resize(double input)
        {
            return Resize((float)input);
        }
    }

    public class TiledBackgroundImageRenderer : ViewRenderer<TiledBackgroundImageView, TiledBackgroundImage>
    {
        public TiledBackgroundImageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TiledBackgroundImageView> e)
        {
            base.OnElementChanged(e);

            // Only the first attachment builds the native view; when an old element is present the
            // method returns, so the view keeps its original element.
            if (Element == null || e.OldElement != null)
            {
                return;
            }

            SetNativeControl(new TiledBackgroundImage(Resources.DisplayMetrics.Density, Context, Element));
        }
    }
}
